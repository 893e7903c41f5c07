/*
 * Fail screen that fills in the retry price, the retry or no-retry group and the failure cause,
 * then shows an airplane offer. Its button handlers forward to the EventContinue,
 * EventRestartMission and EventRetryMission callbacks, and buying from the offer restarts the
 * mission.
 */
using System;

using UnityEngine;

public class MissionFailScreen : UIScreen
{
    public Action EventContinue;

    public Action EventRestartMission;

    public Action EventRetryMission;

    [SerializeField]
    private UILabel _retryPriceLabel;

    [SerializeField]
    private UIButton _retryButton;

    [SerializeField]
    private UILabel _causeLabel;

    [SerializeField]
    private AirplaneOffer _offerScreen;

    [SerializeField]
    private GameObject _retryGroup;

    [SerializeField]
    private GameObject _noRetryGroup;

    public void Show(int restartPrice, bool retry, string cause)
    {
        if (_retryPriceLabel != null)
        {
            _retryPriceLabel.text = restartPrice.ToString();
        }

        if (_retryButton != null)
        {
            _retryGroup.SetActive(retry);
            _noRetryGroup.SetActive(retry == false);
        }

        _causeLabel.text = cause;

        base.Show();
        _offerScreen.ShowOffer();
        // Subscribed here and removed in Hide; the two calls pair up so that a purchase restarts
        // the mission once.
        _offerScreen.EventBought += RestartMission;
    }

    public override void Hide()
    {
        _offerScreen.EventBought -= RestartMission;
        base.Hide();
    }

    public void Continue()
    {
        if (EventContinue != null)
        {
            EventContinue();
        }
    }

    public void RestartMission()
    {
        if (EventRestartMission != null)
        {
            EventRestartMission();
        }
    }

    public void RetryMission()
    {
        if (EventRetryMission != null)
        {
            EventRetryMission();
        }
    }

    void Awake()
    {
        // Adds an NGUI key binding for Escape to this object at runtime, so no binding has to
        // exist in the scene.
        UIKeyBinding keyBinding = this.gameObject.AddComponent<UIKeyBinding>();

        if (keyBinding != null)
        {
            keyBinding.keyCode = KeyCode.Escape;
        }
    }

    /// <summary>
    /// A click on this object itself counts as continuing.
    /// </summary>
    void OnClick()
    {
        Continue();
    }
}
