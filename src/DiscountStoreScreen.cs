/*
 * Presents a one-time offer of three discounted airplanes, picking the planes, their textures and
 * a 40 or 50 percent rate from the rouletteDiscount A/B test group. While the screen is enabled, a
 * purchase on any card hides the screen, raises EventBoughtPack and then opens mission select, in
 * that order, because delegates run in the order they were added. Pressing back opens a shared
 * info popup; its two handlers are attached when it is shown, and whichever button answers
 * detaches both.
 */
using UnityEngine;
using System;

public class DiscountStoreScreen : UIScreen
{
    private ScreenController _screenController;
    private TopBarController _topBarController;

	[SerializeField]
	private UILabel _subtitle;

	[SerializeField]
	private DiscountCard[] Items;

	[SerializeField]
	private AirplaneStoreItem[] _planes;
	
	[SerializeField]
	private Texture[] _planeTextures;
	
	public System.Action EventBoughtPack;
	
	/// <summary>
	/// Returns false only when the user already owns all three 40 percent planes of their test
	/// group (slots 0, 2 and 4 for groups 0 and 1, otherwise 6, 8 and 10); owning just two of them
	/// still returns true.
	/// </summary>
	public bool PlanesAvailable()
	{
		int testGroup = App.ABTestManager.GetGroup(ABTestManager.TestGroup.rouletteDiscount);
		
		if (testGroup == 0 || testGroup == 1)
		{
			if (App.User.Inventory.Contains(_planes[0].Item) &&
		    	App.User.Inventory.Contains(_planes[2].Item) &&
		    	App.User.Inventory.Contains(_planes[4].Item))
			{
				return false;
			}
		}
		else
		{
			if (App.User.Inventory.Contains(_planes[6].Item) &&
		    	App.User.Inventory.Contains(_planes[8].Item) &&
		    	App.User.Inventory.Contains(_planes[10].Item))
			{
				return false;
			}
		}
		return true;
	}

    private void Awake()
    {
        _screenController = FindObjectOfType<ScreenController>();
        _topBarController = FindObjectOfType<TopBarController>();
    }

    private void OnEnable()
    {
        _topBarController.RegisterBack(BackPressed);
		
		foreach (DiscountCard item in Items)
		{
			item.EventBoughtItem += Hide;
			item.EventBoughtItem += BoughtPack;
			item.EventBoughtItem += Exit;
		}
    }

    private void OnDisable()
    {
        _topBarController.UnregisterBack(BackPressed);

		// Removes exactly the handlers added in OnEnable, so enabling the screen again does not
		// stack duplicate subscriptions on the cards.
		foreach (DiscountCard item in Items)
		{
			item.EventBoughtItem -= Hide;
			item.EventBoughtItem -= BoughtPack;
			item.EventBoughtItem -= Exit;
		}

        _topBarController.ShowCoins(true);
    }
	
	/// <summary>
	/// _planes is read as twelve slots in pairs: groups 0 and 1 use slots 0 to 5 and other groups
	/// use 6 to 11, with the even slot of each pair at 40 percent and the odd slot at 50. Textures
	/// 0 to 2 or 3 to 5 depend only on the group, so both rates share a card image; for example
	/// group 2 with d40 false puts _planes[7] at 0.5 with _planeTextures[3] on the first card.
	/// </summary>
	public void setDiscount(bool d40)
	{
		int testGroup = App.ABTestManager.GetGroup(ABTestManager.TestGroup.rouletteDiscount);
		
		if (testGroup == 0 || testGroup == 1)
		{
			if (d40)
			{
				Items[0].SetAirplane(_planes[0], 0.4f, _planeTextures[0]);
            	Items[1].SetAirplane(_planes[2], 0.4f, _planeTextures[1]);
			    Items[2].SetAirplane(_planes[4], 0.4f, _planeTextures[2]);
			}
			else
			{
				Items[0].SetAirplane(_planes[1], 0.5f, _planeTextures[0]);
            	Items[1].SetAirplane(_planes[3], 0.5f, _planeTextures[1]);
			    Items[2].SetAirplane(_planes[5], 0.5f, _planeTextures[2]);
			}
		}
		else
		{
			if (d40)
			{
				Items[0].SetAirplane(_planes[6], 0.4f, _planeTextures[3]);
            	Items[1].SetAirplane(_planes[8], 0.4f, _planeTextures[4]);
			    Items[2].SetAirplane(_planes[10], 0.4f, _planeTextures[5]);
			}
			else
			{
				Items[0].SetAirplane(_planes[7], 0.5f, _planeTextures[3]);
            	Items[1].SetAirplane(_planes[9], 0.5f, _planeTextures[4]);
			    Items[2].SetAirplane(_planes[11], 0.5f, _planeTextures[5]);
			}
		}
		// Keeps the subtitle's format argument in step with the rate given to the cards: 40 when
		// d40 is true, otherwise 50.
		int discountPerc = d40? 40: 50;
		
        _subtitle.text = string.Format(Localization.Get("RouletteDiscountTitle2"),discountPerc);
	}
	
	private void BoughtPack()
	{
		if (EventBoughtPack != null)
			EventBoughtPack();
	}
	

    public void BackPressed()
    {
		// Returns early while the popup is already open, so a second back press does not attach
		// the handlers again.
		if (_screenController.GetScreen<InfoPopupScreen>().IsActive())
			return;
		
        InfoPopupScreen dialog = _screenController.GetScreen<InfoPopupScreen>();
        dialog.EventButtonPressed += BackOffer;
        dialog.EventCancelPressed += ExitAnyway;
        dialog.Setup(Localization.Get("PopupTitleWarning"), Localization.Get("PopupQuitOneTimeOffer"), InfoPopupScreen.PopupButtonLeave, InfoPopupScreen.PopupButtonStay);
        dialog.Show();
    }

    public void ExitAnyway()
    {
        InfoPopupScreen dialog = _screenController.GetScreen<InfoPopupScreen>();
        dialog.EventButtonPressed -= BackOffer;
        dialog.EventCancelPressed -= ExitAnyway;

        Exit();
    }

    private void BackOffer()
    {
        // The stay path only detaches the popup handlers and leaves this screen open.
        InfoPopupScreen dialog = _screenController.GetScreen<InfoPopupScreen>();
        dialog.EventButtonPressed -= BackOffer;
        dialog.EventCancelPressed -= ExitAnyway;
    }

    private void Exit()
    {
        _screenController.ShowScreen<MissionSelectController>();
    }
}
