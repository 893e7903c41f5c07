/*
 * Offers the player an airplane to buy after a mission fails. ShowOffer picks the first airplane
 * of the selected mission that has an in-app purchase id and isn't in the inventory. It fills in
 * the title and image, starts the download if needed, and shows the screen; with no candidate the
 * screen stays hidden. Buy sends the purchase to App.Store and, on success, raises EventBought if
 * the airplane is already downloaded, then logs the purchase and hides.
 */
using System;
using UnityEngine;
using System.Linq;

public class AirplaneOffer : UIScreen
{
    [SerializeField]
    private UILabel _title;
    [SerializeField]
    private UITexture _image;
    
    private AirplaneData _offerAirplane;
    public Action EventBought;

    public void ShowOffer()
    {
        MissionData mission = App.User.Regions.SelectedLevel as MissionData;

        AirplaneData offer = null;

        foreach (AirplaneData plane in mission.MissionAirplanes)
        {
 
            if (plane.StoreItem.IapId != null && !App.User.Inventory.Contains(plane))
            {
                offer = plane;
                break;
            }
        }
        
        if (offer != null)
        {
            _offerAirplane = offer;
            _image.mainTexture = _offerAirplane.Thumbnail2D;
            _title.text = string.Format(Localization.Get("MissionFailOfferDesc"), _offerAirplane.Name);

            if (!offer.IsReady)
            {
                offer.Request();
            }
        
            Show();
        }
    }

    
    public void Buy()
    {
        Debug.Log("+++ AirplaneOffer.Buy()");
        App.Store.Buy(_offerAirplane.StoreItem, result =>
        {
            // The store callback can arrive after this screen is destroyed. Unity's null check on
            // a destroyed object stops the callback from touching it.
            if (this == null)
                return;
            
            if (result == Store.BuyResult.Succeeded)
            {
                //give airplane
                if (EventBought != null && _offerAirplane.IsReady)
                {
                    EventBought();
                }

                Analytics.PurchaseMissionFailOffer(_offerAirplane.StoreItem);
                Hide();
            }
        });
    }
}
