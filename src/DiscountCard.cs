/*
 * One card for a discounted airplane offer. SetAirplane fills in the name, picture, discount
 * percent and prices, or shows an owned label when the player has the airplane. Buy shows an owned
 * notice for owned airplanes; otherwise it buys the offer item, raises EventBoughtItem on success
 * and switches the label to owned.
 */
using UnityEngine;

using System;

public class DiscountCard : MonoBehaviour
{
	[SerializeField]
	private AirplaneStoreItem _airplane;

	[SerializeField]
	private UILabel _realPrice;
	
	[SerializeField]
	private UILabel _oldPrice;
	
	[SerializeField]
	private UILabel _aiplaneName;

	[SerializeField]
	private UILabel _discountLabel;

	[SerializeField]
	private UITexture _textures;

	private bool _owned = false;

	private float _discount = 0.1f;

	public float Discount{
		get{ return _discount;}
		set{_discount = value;}
	}

	//Events
	public Action EventBoughtItem;

	//----------------------------------------------------------------------
	
	public void SetAirplane(AirplaneStoreItem item, float discount, Texture texture)
	{
		this.gameObject.SetActive(true);
		Discount = discount;
		_airplane = item;
		_textures.mainTexture = texture;
		_aiplaneName.text = _airplane.Item.Name;
		// Discount is a fraction: 0.25 shows 25%.
		_discountLabel.text = Discount * 100 + "%";
		

		_owned = App.User.Inventory.Contains(_airplane.Item);

		if (_owned)
		{
			_realPrice.text = Localization.Get("AirplaneSelectOwned");
			_oldPrice.text = string.Empty;
			return;
		}
		// The real price comes from the offer's store item and the old price from the airplane's
		// normal store item; the old price shows only when both have product info.
		var info = App.Store.ProductInfo(_airplane, 1);

		if (info != null)
		{


			_realPrice.text = info.CurrencyCode + " " + info.Price;

			var oldInfo = App.Store.ProductInfo(_airplane.Item.StoreItem, 1);

			if (oldInfo != null)
			{
				// [s]...[/s] is NGUI markup for struck-through text.
				_oldPrice.text = "[s]"+oldInfo.CurrencyCode + " " + oldInfo.Price+"[/s]";
			}
			else
			{
				_oldPrice.text = string.Empty;
			}
		}
		else
		{
			_oldPrice.text = string.Empty;
            _realPrice.text = Adunion4Unity.Instance.SetProductsPrice(item.Item);
        }
	}

	public void Buy()
	{
		if (_owned)
		{
			var screenController = FindObjectOfType(typeof(ScreenController)) as ScreenController;
			var infoPopup = screenController.GetScreen<InfoPopupScreen>();
			
			infoPopup.Show();
			
			infoPopup.Setup(Localization.Get("PopupTitleOwned"), Localization.Get("PopupAllPackItensOwned"), InfoPopupScreen.PopupButtonOK);

			return;
		}
		
		RealBuy();
	}

	private void RealBuy()
	{
		// Removes RealBuy and Unregister from the shared info popup before buying, so a later
		// press on that popup doesn't start another purchase.
		Unregister();
		App.Store.Buy(_airplane, (result) => {
            if (this == null)
            {
                return;
            }
			if (result == Store.BuyResult.Succeeded)
			{
				if (this.EventBoughtItem != null)
					this.EventBoughtItem();

				// Ownership is read back from the inventory after the purchase rather than assumed
				// from the result.
				if (App.User.Inventory.Contains(_airplane.Item))
					_owned = true;

				if (_owned)
				{
					_realPrice.text = Localization.Get("AirplaneSelectOwned");
				}
			}
			
		});
	}

	private void Unregister()
	{
		var screenController = FindObjectOfType(typeof(ScreenController)) as ScreenController;
		var infoPopup = screenController.GetScreen<InfoPopupScreen>();
		
		infoPopup.EventButtonPressed -= RealBuy;
		infoPopup.EventCancelPressed -= Unregister;
	}
}
