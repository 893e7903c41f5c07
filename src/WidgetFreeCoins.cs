/*
 * Free-coins button that plays a rewarded video and credits soft currency. The reward is read from
 * remote config per A/B test group and reloaded when that config changes. Update re-checks the
 * button's visibility about once a second. After an ad, a success or failure popup appears, and
 * its event handlers are tracked by a count so they can be detached later. PlayerPrefs hold a
 * video counter tagged with a day number.
 */
using UnityEngine;
using System.Collections.Generic;

public class WidgetFreeCoins : MonoBehaviour
{
    /// <summary>
    /// Each list is indexed by A/B group and clamped to its last entry. Default applies when remote
    /// config returns null.
    /// </summary>
    protected class FreeCoinsConfig
    {
        public static readonly FreeCoinsConfig Default = new FreeCoinsConfig();

        public List<int> videoCountPerDayPerGroup = new List<int> { 9999, 0 }; // PRODUCTION 
        public List<int> videoRewardPerGroup = new List<int> { 500, 0 }; // PRODUCTION
    }

    [SerializeField] private UIButton buttonFreeCoins;
    [SerializeField] private UISprite spriteIcon;
    [SerializeField] private UILabel labelButtonCoins;
    [SerializeField] private UILabel labelButtonFree;
    [SerializeField] private string stringButtonLocal = "error";

    private ManagerIconVideoOrSurvey _managerIconVideoOrSurvey = null;
    private int _freeCoinsVideoReward;
    private int _freeCoinsVideoCountPerDay = 0;
    private int _freeCoinsVideoCounter = 0;

    private float _timerControl = 0;

    private bool _visible = true;
    /// <summary>
    /// Setting false hides the button at once. Setting true leaves the button to the next
    /// CheckIfHasVideoAdToShow, about a second later at most.
    /// </summary>
    public bool Visible
    {
        get
        {
            return _visible;
        }
        set
        {
            _visible = value;
            if (_visible == false)
            {
                NGUITools.SetActive(buttonFreeCoins.gameObject, false);
            }
        }
    }

    private bool _isConnectedRemoteConfigChanged = false;

    private bool _isPlayingVideoAd = false;

    private const string _freeCoinsKeyCounter = "freeCoinsKeyCounter";
    private const string _freeCoinsKeyDay = "freeCoinsKeyDay";

    /// <summary>
    /// Holds 0, 1 or 2, recording which popup handlers are attached so ClearButtonsConnections
    /// removes exactly those.
    /// </summary>
    private int _numberOfButtonsConnections = 0;

    public void PlayVideoAd()
    {
        Debug.Log("+++ WidgetFreeCoins.PlayVideoAd() : Void");
        // Surveys go through App.Ads, whose callback reports whether the video was watched. The
        // other path registers VideoCallBack, which receives no outcome and credits the reward
        // whenever it is invoked.
        if (_managerIconVideoOrSurvey.IsSurvey)
        {
            App.Ads.ShowVideo(HandleVideoAdFinished);
            return;
        }
        Adunion4Unity.Instance.ShowVideoAd("14");
        AdVedioCallBack.Instance.SetCallback(VideoCallBack);
    }

    public void VideoCallBack()
    {
        App.User.SoftCurrency += _freeCoinsVideoReward;
        ShowPopupSuccess();
    }

    private void HandleVideoAdFinished(bool hasWatched)
    {
        _isPlayingVideoAd = false;
        _managerIconVideoOrSurvey.HandleVideoAdFinished();
        // Refreshing right after the ad updates the icon and button before the popup appears.
        CheckIfHasVideoAdToShow();

        if (hasWatched)
        {
            App.User.SoftCurrency += _freeCoinsVideoReward;
            ShowPopupSuccess();
        }
        else
        {
            ShowPopupFailure();
        }
    }

    private void ShowPopupSuccess()
    {
        InfoPopupScreen popup = FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();
        popup.Show();

        string message = string.Format(Localization.Get("PopupFreeCoinsSuccessMessage"), _freeCoinsVideoReward);

        // Handlers left from an earlier popup are detached before new ones are attached; otherwise
        // one press would run them more than once.
        ClearButtonsConnections();
        // With another video allowed, the button event starts one more video and cancel only
        // detaches handlers.
        if (CanShowVideoAd() == false)
        {
            popup.Setup(Localization.Get("PopupFreeCoinsSuccessTitle"), message, Localization.Get("PopupButtonOK"));
            popup.EventButtonPressed += ClosePopup;
            _numberOfButtonsConnections = 1;
        }
        else
        {
            popup.Setup(Localization.Get("PopupFreeCoinsSuccessTitle"), message, Localization.Get("PopupButtonOK"), Localization.Get("PopupFreeCoinsSuccessWatchOneMore"));
            popup.EventButtonPressed += WatchOneMoreVideoAd;
            popup.EventCancelPressed += ClosePopup;
            _numberOfButtonsConnections = 2;
        }
    }

    private void ClosePopup()
    {
        ClearButtonsConnections();
    }

    private void WatchOneMoreVideoAd()
    {
        // Detaching first resets the count to 0, so the popup shown after the next video starts
        // clean.
        ClosePopup();
        PlayVideoAd();
    }

    private void ShowPopupFailure()
    {
        InfoPopupScreen popup = FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();
        popup.Show();

        popup.Setup(Localization.Get("PopupFreeCoinsFailureTitle"), Localization.Get("PopupFreeCoinsFailureMessage"), Localization.Get("PopupButtonOK"));
        ClearButtonsConnections();
        popup.EventButtonPressed += ClosePopup;
        _numberOfButtonsConnections = 1;
    }

    /// <summary>
    /// Looks up the popup again, removes the handlers matching the recorded count, then zeroes the
    /// count. With a count of 0, nothing is removed.
    /// </summary>
    private void ClearButtonsConnections()
    {
        InfoPopupScreen popup = FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();

        if (_numberOfButtonsConnections == 2)
        {
            popup.EventButtonPressed -= WatchOneMoreVideoAd;
            popup.EventCancelPressed -= ClosePopup;
        }
        else if (_numberOfButtonsConnections == 1)
        {
            popup.EventButtonPressed -= ClosePopup;
        }

        _numberOfButtonsConnections = 0;
    }

    private void CheckIfHasVideoAdToShow()
    {
        // The manager's icon refresh runs only while the button is being shown.
        if (_visible && CanShowVideoAd())
        {
            _managerIconVideoOrSurvey.UpdateIconAndCheckForSurvey();
            NGUITools.SetActive(buttonFreeCoins.gameObject, true);
        }
        else
        {
            NGUITools.SetActive(buttonFreeCoins.gameObject, false);
        }
    }

    private bool CanShowVideoAd()
    {
        return true;
    }

    private int GetUpdatedVideoCounter()
    {
        // Missing keys read as 0 and 0.0.
        int counter = PlayerPrefs.GetInt(_freeCoinsKeyCounter);
        float lastDay = PlayerPrefs.GetFloat(_freeCoinsKeyDay);

        // Days are whole numbers stored as float, so the 0.1 tolerance acts as an equality test.
        // For example, stored day 100 and current day 101 reset the counter to 0.
        if (Mathf.Abs(lastDay - GetCurrentDay()) > 0.1f)
        {
            counter = 0;
        }

        return counter;
    }

    private void IncrementFreeCoinsVideoCounter()
    {
        _freeCoinsVideoCounter = GetUpdatedVideoCounter();

        if (_freeCoinsVideoCounter == 0)
        {
            PlayerPrefs.SetFloat(_freeCoinsKeyDay, GetCurrentDay());
            PlayerPrefs.Save();
        }

        _freeCoinsVideoCounter++;
    }

    private void SaveVideoCounter()
    {
        PlayerPrefs.SetInt(_freeCoinsKeyCounter, _freeCoinsVideoCounter);
        PlayerPrefs.Save();
    }

    private float GetCurrentDay()
    {
        // Gives whole days elapsed since a fixed UTC reference, truncated by TimeSpan.Days.
        return AppDateTime.UtcNow.Subtract(new System.DateTime(2016, 1, 1)).Days;
    }

    /// <summary>
    /// Runs on both pause and resume.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        CheckIfHasVideoAdToShow();
    }

    private void OnDestroy()
    {
        // The flag mirrors the subscription made in Start.
        if (_isConnectedRemoteConfigChanged)
        {
            App.RemoteConfig.Changed -= OnRemoteConfigUpdate;
            _isConnectedRemoteConfigChanged = false;
        }
    }

    private void Start()
    {
        _freeCoinsVideoCounter = GetUpdatedVideoCounter();
        // The manager must exist before CheckIfHasVideoAdToShow, which calls into it.
        _managerIconVideoOrSurvey = new ManagerIconVideoOrSurvey(spriteIcon, "IcoVideoAd", "IcoSurvey");

        labelButtonCoins.text = Localization.Get("ButtonFreeCoinsCoins");
        labelButtonFree.text = Localization.Get("ButtonFreeCoinsFree");

        SetupValuesFromConfig();

        App.RemoteConfig.Changed += OnRemoteConfigUpdate;
        _isConnectedRemoteConfigChanged = true;

        CheckIfHasVideoAdToShow();

        Debug.Log("+++++ " + labelButtonFree.text);

        // The localized text logged above is replaced by a fixed label.
        labelButtonFree.text = "ADS";
    }

    private void Update()
    {
        _timerControl += Time.deltaTime;
        // Resetting to 0 rather than subtracting drops the excess time, so checks run slightly
        // less often than once per second.
        if (_timerControl > 1f)
        {
            _timerControl = 0f;
            CheckIfHasVideoAdToShow();
        }
    }

    public void OnRemoteConfigUpdate()
    {
        SetupValuesFromConfig();
    }

    private void SetupValuesFromConfig()
    {
        FreeCoinsConfig config = App.RemoteConfig.Get<FreeCoinsConfig>("FreeCoinsConfig") ?? FreeCoinsConfig.Default;

        // An empty list keeps the previous value, which starts at 0.
        if (config.videoCountPerDayPerGroup.Count > 0)
        {
            int index = App.ABTestManager.GetGroup(ABTestManager.TestGroup.freeCoinsVideoAd);
            // For example, group 3 with the two default entries uses index 1, giving 0 videos per
            // day and a reward of 0. Group 0 gets 9999 and 500.
            index = Mathf.Min(index, config.videoCountPerDayPerGroup.Count - 1);
            _freeCoinsVideoCountPerDay = config.videoCountPerDayPerGroup[index];
        }

        if (config.videoRewardPerGroup.Count > 0)
        {
            int index = App.ABTestManager.GetGroup(ABTestManager.TestGroup.freeCoinsVideoAd);
            index = Mathf.Min(index, config.videoRewardPerGroup.Count - 1);
            _freeCoinsVideoReward = config.videoRewardPerGroup[index];
        }
    }
}
