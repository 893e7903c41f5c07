/*
 * Shows one package of store items as a card and buys it with real money through App.Store.
 * OnEnable fills in the names, thumbnail and price, and marks the card owned when every item in
 * the pack is already in the inventory. Buy then does one of three things: it reports full
 * ownership, warns about a partial overlap through the shared InfoPopupScreen, or goes straight to
 * RealBuy. RealBuy detaches the popup handlers and starts the asynchronous purchase. On success it
 * raises EventBoughtItem, checks ownership again and reports any soft currency gained.
 */
using System;
using UnityEngine;

public class PackageCard : MonoBehaviour
{
    [SerializeField]
    private PackageData _packagePack;

    [SerializeField]
    private UILabel _realPrices;

    [SerializeField]
    private UILabel _aiplane1;

    [SerializeField]
    private UILabel _aiplane2;

    [SerializeField]
    private UITexture _textures;

    [SerializeField]
    private UILabel _packName;

    public Action EventBoughtItem;

    private bool _owned = false;

    /// <summary>
    /// Needs at least one pack item, because the first item's name is read unconditionally. Only
    /// the first two names are shown.
    /// </summary>
    private void OnEnable()
    {
        _aiplane1.text = _packagePack.Items[0].Item.Name;

        if (_packagePack.Items.Count > 1)
        {
            _aiplane2.text = _packagePack.Items[1].Item.Name;
        }
        else
        {
            _aiplane2.text = string.Empty;
        }

        _textures.mainTexture = _packagePack.Thumbnail2D;

        _packName.text = _packagePack.Name;

        // Uses the store's product price and currency code when available, and otherwise the text
        // SetProductsPrice returns for this package.
        Iap.ProductInfo info = App.Store.ProductInfo(_packagePack.StoreItem, 1);

        if (info != null)
        {
            _realPrices.text = info.CurrencyCode + " " + info.Price;
        }
        else
        {
            _realPrices.text = Adunion4Unity.Instance.SetProductsPrice(_packagePack);
        }

        // Owned means every item is already in the inventory. _owned is only ever set to true, so
        // once owned, the card stays owned for as long as it exists.
        int ownedCount = 0;
        foreach (ItemPackData.PackItem item in _packagePack.Items) 
        {
            if (App.User.Inventory.Contains(item.Item))
            {
                ownedCount++;
            }
        }

        if (ownedCount == _packagePack.Items.Count)
        {
            _owned = true;
        }

        if (_owned)
        {
            // An owned card shows an owned label in place of the price.
            _realPrices.text = Localization.Get("AirplaneSelectOwned");
        }
    }

    public void Buy()
    {
        if (_owned)
        {
            InfoPopupScreen popup = FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();

            popup.Show();

            popup.Setup(Localization.Get("PopupTitleOwned"), Localization.Get("PopupAllPackItensOwned"), InfoPopupScreen.PopupButtonOK);

            return;
        }

        // Finds the first owned item to name in the conflict popup. Reaching this point means at
        // least one item is not owned.
        bool hasOwned = false;
        string ownedItem = string.Empty;

        foreach (ItemPackData.PackItem item in _packagePack.Items)
        {
            if (App.User.Inventory.Contains(item.Item))
            {
                hasOwned = true;
                ownedItem = item.Item.Name;
                break;
            }
        }
        
        if (hasOwned)
        {
            InfoPopupScreen popup = FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();

            popup.Show();

            popup.Setup(Localization.Get("PopupTitleConflict"), string.Format(Localization.Get("PopupOneItemPackOwned"), ownedItem), InfoPopupScreen.PopupButtonCancel, InfoPopupScreen.PopupButtonBuy);

            // The Buy button proceeds to RealBuy, and cancel only detaches the handlers. RealBuy
            // also detaches both, so neither fires again on a later popup.
            popup.EventButtonPressed += RealBuy;
            popup.EventCancelPressed += Unregister;
        }
        else
        {
            RealBuy();
        }
    }

    private void RealBuy()
    {
        // Soft currency before the purchase, kept so the callback can report only the coins the
        // package added.
        int before = App.User.SoftCurrency;

        Unregister();

        // The result arrives through the callback, and only BuyResult.Succeeded changes anything
        // here.
        App.Store.Buy(_packagePack.StoreItem, delegate (Store.BuyResult result)
                      {
                          if (this == null)
                          {
                              // The item has been destroyed because the user
                              // switched to another screen before the purchase
                              // finished, so we have nothing to do here
                              return;
                          }

                          if (result == Store.BuyResult.Succeeded)
                          {
                              if (EventBoughtItem != null)
                              {
                                  EventBoughtItem();
                              }

                              int ownedCount = 0;
                              foreach (ItemPackData.PackItem item in _packagePack.Items)
                              {
                                  if (App.User.Inventory.Contains(item.Item))
                                  {
                                      ownedCount++;
                                  }
                              }

                              if (ownedCount == _packagePack.Items.Count)
                              {
                                  _owned = true;
                              }

                              if (_owned)
                              {
                                  _realPrices.text = Localization.Get("AirplaneSelectOwned");
                              }

                              // Example: 500 coins before and 1,500 after logs +1,000. A pack that
                              // adds no coins logs nothing.
                              if (App.User.SoftCurrency > before)
                              {
                                  // Analytics here...
                                  Analytics.CurrencyVariation("IAP", _packagePack.StoreItem, App.User.SoftCurrency - before);
                              }
                          }
                      });
    }

    /// <summary>
    /// Removing a handler that was never added has no effect, so RealBuy can call this on the
    /// direct path too.
    /// </summary>
    private void Unregister()
    {
        InfoPopupScreen popup = FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();

        popup.EventButtonPressed -= RealBuy;
        popup.EventCancelPressed -= Unregister;
    }
}
