/*
 * Shows the chosen cross-promotion campaign's cached image in a phone or tablet layout, reveals a
 * close button after the campaign's delay, and reports display, dismiss or accept to Analytics.
 * Setup must return true before Show is called, because Show, Close and ShowApp use the campaign
 * it stores.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class CrossPromoScreen : UIScreen
{
    [SerializeField] UITexture _iphoneTexture;
    [SerializeField] UITexture _ipadTexture;
    [SerializeField] GameObject _iphoneView;
    [SerializeField] GameObject _ipadView;
    [SerializeField] GameObject _closeButton;
    CrossPromo.Campaign _campaign;
    
    public bool Setup()
    {
        var campaign = App.CrossPromo.GetCampaign();
        // Both views are hidden first, so a false return leaves nothing visible.
        _ipadView.SetActive(false);
        _iphoneView.SetActive(false);

        if (campaign != null && !campaign.HasShown)
        {
            _campaign = campaign;

            var texture = campaign.Texture;
            // Without a saved image there is nothing to show, and Setup returns false.
            if (texture != null)
            {
                if (App.CrossPromo.IsTablet)
                {
                    _ipadTexture.mainTexture = texture;
                    _ipadView.SetActive(true);
                }
                else
                {
                    _iphoneTexture.mainTexture = texture;
                    _iphoneView.SetActive(true);
                }
                return true;
            }
        }
        return false;
    }
    
    public override void Show() {
        base.Show();
        Analytics.CrossPromoDisplay(_campaign);
        // The close button stays hidden for the campaign's close value in seconds, 5 by default.
        _closeButton.SetActive(false);
        StartCoroutine(ShowCloseButton(_campaign.close));
    }

    System.Collections.IEnumerator ShowCloseButton(float delay)
    {
        yield return new WaitForSeconds(delay);
        _closeButton.SetActive(true);
    }
    
    public void Close()
    {
        if (_campaign != null)
        {
            Analytics.CrossPromoDismiss(_campaign);
            // Once marked, GetCampaign skips this campaign in future.
            _campaign.MarkAsShown();
        }
        Hide();
    }
    
    public void ShowApp()
    {
        Analytics.CrossPromoAccept(_campaign);
        _campaign.MarkAsShown();
        Application.OpenURL(_campaign.AppUrl);
        Hide();
    }
}
