/*
 * Picks and sells a one-time discounted airplane offer whose discounted price sits just above the
 * player's soft currency. FindOffer must run before Show, because it fills _selected and
 * _discount, and Show, ButtonPressed and the popup handlers all read them. Show fills the labels
 * and spawns the hangar model under _spawnPoint, hiding it and showing it again after a short
 * delay. The buy and back buttons open popups that hide the model, and their handlers either show
 * it again or leave for the mission select screen. Each handler unsubscribes both handlers of its
 * pair from the shared InfoPopupScreen, so later uses of that popup don't call back here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OneTimeOfferScreen : UIScreen
{
    /// <summary>
    /// Exclusive upper bound on how far the discounted price may exceed the player's soft currency
    /// for an offer to be chosen.
    /// </summary>
    [SerializeField]
    private int _maxDiff = 45000;

    [SerializeField]
    private Transform _spawnPoint;

    [SerializeField]
    private List<Offer> _possibleOffers;

    [SerializeField]
    private UILabel _name;

    [SerializeField]
    private UILabel _price;

    [SerializeField]
    private UILabel _percentage;

    [SerializeField]
    private UILabel _originalPrice;
    
    private Offer _selected;

    /// <summary>
    /// Fraction taken off the price (0.8 means 80% off). FindOffer sets it, and Show and
    /// ButtonPressed reuse it, so the price shown and the price charged match.
    /// </summary>
    private float _discount;

    ScreenController _screenController;

    TopBarController _topBarController;

    private void Awake()
    {
        // Looked up once here, because Awake runs before this object's first OnEnable, which needs
        // both controllers.
        _screenController = FindObjectOfType<ScreenController>();
        _topBarController = FindObjectOfType<TopBarController>();
    }

    private void OnEnable()
    {
        // OnDisable removes these registrations with the same delegates, so each enable adds one
        // back handler and one coins handler.
        _topBarController.RegisterBack(BackPressed);
        _topBarController.EventMoreCoinsPressed += MoreCoinsPressed;
        // Restarts the spawn point's intro tween, if it has one, each time the screen appears.
        UITweener tweener = _spawnPoint.GetComponent<UITweener>();
        if (tweener != null)
        {
            tweener.ResetToBeginning();
            tweener.PlayForward();
        }
    }
    private void OnDisable()
    {
        _topBarController.UnregisterBack(BackPressed);
        _topBarController.EventMoreCoinsPressed -= MoreCoinsPressed;
    }

    public bool FindOffer()
    {

        // Tries an 80% discount first and falls back to 50% only when no offer fits at 80%.
        _discount = 0.8f;

        _selected = FindOffer(_discount);

        if (_selected == null)
        {
            _discount = 0.5f;

            _selected = FindOffer(_discount);
        }

        if (_selected == null)
            return false;

        if (_selected.StoreItem == null || _selected.StoreItem.Item == null)
            return false;

        AirplaneData plane = _selected.StoreItem.Item as AirplaneData;

        // If the plane isn't ready, Request is called and the offer is reported unavailable for
        // now, but _selected stays set.
        if (!plane.IsReady)
        {
            plane.Request();

            return false;
        }

        return (_selected != null);
    }

    public override void Show()
    {
        if (_selected != null)
        {
            AirplaneData plane = _selected.StoreItem.Item as AirplaneData;

            if (!plane.IsReady)
            {
                 plane.Request();

                 Exit();

                 return;
            }

            // Example: a cost of 100,000 with _discount 0.8 gives RoundToInt(20000) = 20,000, and
            // the percentage label shows (int)(0.8 * 100) = 80%.
            int discountedPrice = Mathf.RoundToInt(_selected.StoreItem.SoftCurrencyCost * (1.0f - _discount));

            _name.text = _selected.StoreItem.Item.Name;
            _price.text = string.Format("{0:N0}", discountedPrice);
            _percentage.text = ((int)(_discount * 100.0f)).ToString() + "%";
            _originalPrice.text = string.Format("{0:N0}", _selected.StoreItem.SoftCurrencyCost);

            // Removes any model left from an earlier Show before spawning the new one.
            foreach (Transform child in _spawnPoint)
            {
                Destroy(child.gameObject);
            }

            GameObject go = Instantiate(plane.AirplaneHangar) as GameObject;

            if (go == null)
            {
                Exit();

                return;
            }

            // Parents the model and resets its local transform so it sits at the spawn point's
            // origin. The spawn point itself then carries the per-offer scale.
            go.transform.parent = _spawnPoint;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            go.transform.localRotation = Quaternion.identity;

            _spawnPoint.transform.localScale = new Vector3(_selected.ModelScale, _selected.ModelScale, _selected.ModelScale);

            // Hiding first and then showing through a 0.2 s Invoke makes the model appear slightly
            // after the screen.
            HideItem();

            ShowItem();

            base.Show();

            // Analytics here...
            Analytics.OneTimeOfferDisplayed(_selected.StoreItem);
        }
        else
        {
            Exit();
        }
    }

    void ShowItem()
    {
        // Invoke finds the method by its name string, so this string must match ShowItemDelay
        // exactly.
        Invoke("ShowItemDelay", 0.2f);
    }
    void ShowItemDelay()
    {
        _spawnPoint.gameObject.SetActive(true);
    }

    void HideItem()
    {
        _spawnPoint.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns the unowned offer whose discounted price exceeds the player's soft currency by the
    /// smallest positive amount below _maxDiff, or null if none does. Offers that are already
    /// affordable (diff &lt;= 0) are skipped. Example: with 10,000 coins, a cost of 100,000 at 0.8
    /// becomes 20,000, a diff of 10,000, which qualifies under the default 45,000. On a tie the
    /// earlier offer in the list is kept, because the comparison is strict.
    /// </summary>
    private Offer FindOffer(float discount)
    {
        int currentSoft = App.User.SoftCurrency;

        Offer bestOffer = null;

        int bestDiff = int.MaxValue;

        foreach (Offer offer in _possibleOffers)
        {
            if (App.User.Inventory.Contains(offer.StoreItem.Item as AirplaneData))
                continue;

            int discountedPrice = Mathf.RoundToInt(offer.StoreItem.SoftCurrencyCost * (1.0f - discount));

            int diff = discountedPrice - currentSoft;

             if (diff <= 0)
                 continue;

            if (diff < _maxDiff && diff < bestDiff)
            {
                bestDiff = diff;
                bestOffer = offer;
            }
        }

        return bestOffer;
    }

    public void ButtonPressed()
    {
        if (_selected != null)
        {
            // The model stays hidden while the coins popup is shown or the purchase goes through.
            HideItem();

            int discountedPrice = Mathf.RoundToInt(_selected.StoreItem.SoftCurrencyCost * (1.0f - _discount));

            // In the popup, the button opens the coin store and cancel shows the model again. Both
            // handlers detach themselves afterwards.
            if (App.User.SoftCurrency < discountedPrice)
            {
                InfoPopupScreen popup = _screenController.GetScreen<InfoPopupScreen>();

                popup.Show();

                popup.Setup(Localization.Get("PopupTitleMoreCoins"), Localization.Get("PopupMoreCoinsNeeded"), InfoPopupScreen.PopupButtonNo, InfoPopupScreen.PopupButtonGetCoins);

                popup.EventButtonPressed += GetMoreCoinsPressed;
                popup.EventCancelPressed += NoCoinsRegisters;
            }
            else if (_selected.StoreItem.Apply(1))
            {
                // The discounted price is deducted and the game saved only after Apply succeeds.
                // If Apply returns false, the currency is untouched.
                App.User.SoftCurrency -= discountedPrice;
                App.SaveGame();

                // Analytics here...
                Analytics.CurrencyVariation("Airplane", _selected.StoreItem, -_selected.StoreItem.SoftCurrencyCost);
                
                Analytics.PurchaseItem(_selected.StoreItem);
                Analytics.PurchaseOneTimeOffer(_selected.StoreItem);
                
                Exit();
            }
        }
    }

    void GetMoreCoinsPressed()
    {
        InfoPopupScreen popup = _screenController.GetScreen<InfoPopupScreen>();

        popup.EventButtonPressed -= GetMoreCoinsPressed;
        popup.EventCancelPressed -= NoCoinsRegisters;

        MoreCoinsPressed();
    }

    void NoCoinsRegisters()
    {
        ShowItem();

        InfoPopupScreen popup = _screenController.GetScreen<InfoPopupScreen>();

        popup.EventButtonPressed -= GetMoreCoinsPressed;
        popup.EventCancelPressed -= NoCoinsRegisters;
    }

    /// <summary>
    /// Does nothing while the shared popup is already open, so repeated back presses don't stack
    /// handlers.
    /// </summary>
    public void BackPressed()
    {
        if (_screenController.GetScreen<InfoPopupScreen>().IsActive())
            return;
        
        HideItem();
        
        InfoPopupScreen popup = _screenController.GetScreen<InfoPopupScreen>();

        // The button event keeps the player on the offer through BackOffer, and the cancel event
        // leaves through ExitAnyway.
        popup.EventButtonPressed += BackOffer;
        popup.EventCancelPressed += ExitAnyway;

        popup.Setup(Localization.Get("PopupTitleWarning"), Localization.Get("PopupQuitOneTimeOffer"),
        InfoPopupScreen.PopupButtonLeave, InfoPopupScreen.PopupButtonStay);

        popup.Show();        
    }

    void ExitAnyway()
    {
        InfoPopupScreen popup = _screenController.GetScreen<InfoPopupScreen>();

        popup.EventButtonPressed -= BackOffer;
        popup.EventCancelPressed -= ExitAnyway;

        Exit();
    }

    void BackOffer()
    {
        ShowItem();

        InfoPopupScreen popup = _screenController.GetScreen<InfoPopupScreen>();

        popup.EventButtonPressed -= BackOffer;
        popup.EventCancelPressed -= ExitAnyway;
    }
    
    /// <summary>
    /// Every way out of this screen, including the failure paths in Show, goes to the mission
    /// select screen.
    /// </summary>
    void Exit()
    {
        _screenController.ShowScreen<MissionSelectController>();
    }
    
    /// <summary>
    /// Opens the store on its coins section only when it isn't already active. ShowScreen runs
    /// before ShowCoins.
    /// </summary>
    void MoreCoinsPressed()
    {
        StoreBoxScreen store = _screenController.GetScreen<StoreBoxScreen>();
        
        if (!store.IsActive())
        {
            _screenController.ShowScreen<StoreBoxScreen>();
            
            store.ShowCoins();
        }
    }

    /// <summary>
    /// Inspector-editable pairing of a store item with the scale applied to its spawned model.
    /// </summary>
    [System.Serializable]
    public class Offer
    {
        [SerializeField]
        private StoreItem _storeItem;

        [SerializeField]
        private float _modelScale;

        public StoreItem StoreItem { get { return _storeItem; } }

        public float ModelScale { get { return _modelScale; } }
    }
}
