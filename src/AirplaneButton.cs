/*
 * Drives one entry in an airplane selection list. Setup stores the airplane and its recommended
 * flag, then Refresh fills the title, thumbnail, owned marker, lottery icon and powerup icon from
 * the airplane data and the user's inventory. UpdateOffer looks up a matching offer in App.Offers
 * and shows its discount only while the airplane isn't owned. Clicks and presses are passed on
 * through EventAirplaneSelected and EventPress, and SetSelected tints the backgrounds when the
 * given plane is this button's. Setup must run before Refresh or any handler, because they all
 * read _airplane.
 */
using System;

using UnityEngine;

public class AirplaneButton : MonoBehaviour
{
    [SerializeField] private UILabel _titleLabel;
    [SerializeField] private UITexture _texture;
    [SerializeField] private GameObject _ownedGroup;
    [SerializeField] private GameObject _offer;
    [SerializeField] private UILabel _offerLabel;
    [SerializeField] private GameObject _recommended;
    [SerializeField] private Color _bgSelected;
    [SerializeField] private Color _labelBgSelected;
    [SerializeField] private UISprite _bgSprite;
    [SerializeField] private UISprite _labelBgSprite;
    [SerializeField] private GameObject _powerupThumbnail;
    [SerializeField] private GameObject _lotteryIcon;

    public Action<AirplaneData> EventAirplaneSelected;
    public Action EventPress;

    private AirplaneData _airplane;

    public void Setup(AirplaneData airplane, bool recommended)
    {
        _airplane = airplane;
        _recommended.SetActive(recommended);
        UpdateOffer();
        Refresh();
    }

    public void Refresh()
    {
        _titleLabel.text = _airplane.Name;
        // Owned means an inventory amount above zero. The lottery button and the offer badge use
        // the same test.
        _ownedGroup.SetActive(App.User.Inventory[_airplane].Amount > 0);
        _texture.mainTexture = _airplane.Thumbnail2D;

        if (_airplane.LotteryReward)
        {
            _lotteryIcon.SetActive(true);
            // For owned planes the lottery icon stays visible, but its button is disabled.
            _lotteryIcon.GetComponent<UIButton>().enabled = App.User.Inventory[_airplane].Amount <= 0;
        }
        else
        {
            _lotteryIcon.SetActive(false);
        }

        if (_airplane.PowerupData != null)
        {
            _powerupThumbnail.SetActive(true);
            _powerupThumbnail.GetComponent<UITexture>().mainTexture = _airplane.PowerupData.Thumbnail;
            // The powerup icon is clickable only while the powerup is still locked, which matches
            // the check in PowerupThumbnailPressed.
            _powerupThumbnail.GetComponent<UIButton>().enabled = !_airplane.PowerupData.HasUnlocked;
        }
        else
        {
            _powerupThumbnail.SetActive(false);
        }

        UpdateOffer();
    }

    public void PowerupThumbnailPressed()
    {
        if (_airplane.PowerupData != null && !_airplane.PowerupData.HasUnlocked)
        {
            // The ScreenController is looked up on every press. Show runs before Setup, so the
            // popup text is filled in after the popup is activated.
            var screen = GameObject.FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();

            screen.Show();
            screen.Setup(Localization.Get("PowerUpPopUpTitle"), Localization.Get("PowerUpPopUpMsg"), "Ok");
        }
    }

    public void LotteryIconPressed()
    {
        if (App.User.Inventory[_airplane].Amount <= 0)
        {
            var screen = GameObject.FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();

            screen.Show();
            screen.Setup(Localization.Get("LotteryPopUpTitle"), Localization.Get("LotteryPopUpMsg"), "Ok");
        }
    }

    public void SetSelected(AirplaneData plane)
    {
        // Only a matching plane gets the selected colours. Any other plane, or null, resets both
        // sprites to white, so calling this on every button with the current choice highlights
        // only the matching ones.
        if (plane == _airplane)
        {
            _bgSprite.color = _bgSelected;
            _labelBgSprite.color = _labelBgSelected;
        }
        else
        {
            _bgSprite.color = Color.white;
            _labelBgSprite.color = Color.white;
        }
    }

    public void OnClick()
    {
        if (EventAirplaneSelected != null)
        {
            EventAirplaneSelected(_airplane);
        }
    }

    /// <summary>
    /// EventPress fires on both press and release, because the pressed flag is ignored.
    /// </summary>
    void OnPress(bool pressed)
    {
        if (EventPress != null)
        {
            EventPress();
        }
    }

    private void UpdateOffer()
    {
        // The offer is matched on UniqueId, and the first match is used. The if (offer) test
        // relies on the offer type converting to bool, so finding no match hides the badge.
        var offer = App.Offers.OffersList.Find(x => (x.Item.UniqueId == _airplane.UniqueId));

        if (offer)
        {
            if (App.User.Inventory[_airplane].Amount > 0)
            {
                _offer.SetActive(false);
            }
            else
            {
                _offer.SetActive(true);
                // The discount is a fraction. For example, 0.25 gives "25%". The int cast
                // truncates, so 0.199 shows "19%".
                _offerLabel.text = ((int)(offer.SoftCurrencyDiscount * 100)).ToString() + "%";
            }
        }
        else
        {
            _offer.SetActive(false);
        }
    }
}
