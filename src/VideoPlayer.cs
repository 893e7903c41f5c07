/*
 * Panel offering a rewarded video that grants a bonus percentage. A counter kept in PlayerPrefs
 * counts down completed missions between offers. canShow and Show lower it, and Play and Show
 * reset it to the configured interval. The ad callback marks the reward available, and OnEnable
 * rebuilds the button and check-mark state from that flag.
 */
using UnityEngine;

public class VideoPlayer : MonoBehaviour
{
    [SerializeField] private GameObject _playButton;
    [SerializeField] private UILabel _percentageLabel;
    [SerializeField] private UISprite _spriteIconSurvey;
    [SerializeField] private UISprite _spriteIconVideoAd;
    [SerializeField] private UITweener _whiteBoxTween;
    [SerializeField] private UISprite _checkMark;

    private ManagerIconVideoOrSurvey _managerIconVideoOrSurvey = null;
    private const string _kCounter = "kVideoCounter";
    private int _videoCounter;

    private void OnEnable()
    {
        Debug.Log("+++ VideoPlayer.OnEnable() : Void");

        if (_managerIconVideoOrSurvey == null)
        {
            _managerIconVideoOrSurvey = new ManagerIconVideoOrSurvey(_spriteIconSurvey, _spriteIconVideoAd);
        }

        // A missing key reads as 0, which makes a video due at once.
        _videoCounter = PlayerPrefs.GetInt(_kCounter);

        // For example, a bonus of 0.25 displays "+25%".
        _percentageLabel.text = "+" + Mathf.RoundToInt(App.Ads.VideoBonusPercentage * 100f).ToString() + "%";

        // Reward already earned: the button is disabled and hidden, and the check mark is shown.
        if (App.User.VideoRewardAvailable)
        {
            SetState(false);
            _checkMark.alpha = 1f;
        }
        else
        {
            SetState(true);
            _whiteBoxTween.ResetToBeginning();
            _whiteBoxTween.PlayForward();
            _checkMark.alpha = 0f;
        }
    }

    public void Play()
    {
        // Counting restarts as soon as the ad is requested, whatever its outcome.
        _videoCounter = App.Ads.nMissionsIntervalForVideo;
        SaveVideoCounter();

        Adunion4Unity.Instance.ShowVideoAd("14");
        AdVedioCallBack.Instance.SetCallback(videoHasFinished);

        SetState(false);
    }

    /// <summary>
    /// True enables the button and turns every active child label black. False hides the button and
    /// turns the labels white, the percentage label included.
    /// </summary>
    private void SetState(bool state)
    {
        _playButton.GetComponent<UIButton>().enabled = state;
        _playButton.GetComponent<UISprite>().alpha = state ? 1f : 0f;

        float color = state ? 0f : 1f;
        Color c = new Color(color, color, color);

        foreach (UILabel label in this.gameObject.GetComponentsInChildren<UILabel>())
        {
            label.color = c;
        }
    }

    /// <summary>
    /// Each call consumes at most one completed mission, since the flag is a single bool. With an
    /// interval of 3, three calls that each see a completed mission bring the counter from 3 to 0,
    /// and the next call returns true.
    /// </summary>
    public bool canShow()
    {
        bool isTimeToShowVideo = false;

        if (App.Ads.IsVideoEnabled && isAvailable())
        {
            _managerIconVideoOrSurvey.UpdateIconAndCheckForSurvey();
            // Se eh a hora de mostrar um video
            if (_videoCounter <= 0)
            {
                isTimeToShowVideo = true;
            }
            // Estou esperando mostrar um video...
            else
            {
                // preciso saber se a missao foi concluida...
                if (App.User.HasCompletedMission)
                {
                    App.User.HasCompletedMission = false;
                    _videoCounter--;
                    SaveVideoCounter();
                }
            }
        }

        return isTimeToShowVideo;
    }

    public void Show()
    {
        if (isAvailable())
        {
            // When the parent is active, SetActive runs OnEnable first, which reloads the stored
            // counter before it is reset and saved here.
            if (_videoCounter <= 0)
            {
                gameObject.SetActive(true);
                _videoCounter = App.Ads.nMissionsIntervalForVideo;
                SaveVideoCounter();
            }
            else if (App.User.HasCompletedMission)
            {
                App.User.HasCompletedMission = false;
                _videoCounter--;
                SaveVideoCounter();
            }
        }
    }

    private void SaveVideoCounter()
    {
        PlayerPrefs.SetInt(_kCounter, _videoCounter);
        PlayerPrefs.Save();
    }

    public bool isAvailable()
    {
        return true;
    }

    private void videoHasFinished(bool hasWatched)
    {
        // The button stays disabled from Play whatever the outcome; a watched ad additionally
        // shows the check mark.
        _managerIconVideoOrSurvey.HandleVideoAdFinished();

        if (hasWatched)
        {
            App.User.VideoRewardAvailable = true;
            _checkMark.alpha = 1f;
        }
    }
}
