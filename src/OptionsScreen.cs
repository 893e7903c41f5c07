/*
 * Drives the options menu: audio and music toggles, the choice between arcade and simulation
 * controls, the version label and the social login state. Toggle and button callbacks write
 * straight to App settings or to App.User, and save when the control type changes. Back and
 * restore-purchases presses are only forwarded to whatever subscribed to the public Action fields.
 * OnEnable resyncs every widget from stored values and registers the back handler with the top
 * bar, and OnDisable removes it.
 */
using System;
using UnityEngine;

public class OptionsScreen : UIScreen
{
    public Action EventBackPressed;

    public Action EventRestorePurchasesPressed;

    [SerializeField]
    private UIToggle _audioToggle;

    [SerializeField]
    private UIToggle _musicToggle;

    [SerializeField]
    private UISprite _musicDisabledSprite;

    [SerializeField]
    private UILabel _version;

    [SerializeField]
    private GameObject _controlArcadeOn;

    [SerializeField]
    private GameObject _controlArcadeOff;

    [SerializeField]
    private GameObject _controlSimulationOn;

    [SerializeField]
    private GameObject _controlSimulationOff;

    [SerializeField]
    private GameObject _googlePlayButton;

    [SerializeField]
    private UILabel _googlePlayLabel;

    [SerializeField]
    private GameObject _googlePlayLogged;

    private TopBarController _topBar;

    private void Awake()
    {
        _topBar = FindObjectOfType<TopBarController>();
        // Shows the saved control type once when the screen is created. Later changes go through
        // SetControlArcade or SetControlSimulation.
        SetControlType(App.User.ControlTypeArcade);
        _googlePlayButton.SetActive(true);

    }

    private void OnEnable()
    {
        _audioToggle.value = App.AudioEnabled;
        _musicToggle.value = App.MusicEnabled;

        // Runs after the plain assignment so that the music toggle reflects whether audio as a
        // whole is on.
        UpdateMusicToggle();

        if (App.IsValid && App.BuildInfo != null)
        {
            // Formats as "V", then the app version, then the build number in parentheses.
            _version.text = string.Format("V{0}({1})", App.BuildInfo.AppVersion, App.BuildInfo.BuildNumber);
        }

        _topBar.RegisterBack(BackPressed);
        
        UpdateUI();
    }

    private void OnDisable()
    {
        _topBar.UnregisterBack(BackPressed);
    }

    private void UpdateUI()
    {
        // Reads Unity's Social API login state to pick the button label and to show or hide the
        // logged-in marker.
        if (UnityEngine.Social.localUser.authenticated)
        {
            _googlePlayLabel.text = "LOG OUT";
            _googlePlayLogged.SetActive(true);
        }
        else
        {
            _googlePlayLabel.text = "LOG IN";
            _googlePlayLogged.SetActive(false);
        }
    }

    public void SocialButtonPress()
    {
        Debug.Log("+++ SocialButtonPress() : Void");
    }

    /// <summary>
    /// Each control type has an On object and an Off object. One object of each pair is active, and
    /// the arcade and simulation pairs mirror each other.
    /// </summary>
    private void SetControlType(bool arcade)
    {
        _controlArcadeOn.SetActive(arcade);
        _controlArcadeOff.SetActive(!arcade);
        _controlSimulationOn.SetActive(!arcade);
        _controlSimulationOff.SetActive(arcade);
    }

    public void SetControlArcade()
    {
        SetControlType(true);
        App.User.ControlTypeArcade = true;
        App.SaveGame();
    }

    public void SetControlSimulation()
    {
        SetControlType(false);
        App.User.ControlTypeArcade = false;
        App.SaveGame();
    }

    /// <summary>
    /// When audio is off, the music toggle is disabled, shown unchecked and covered by the disabled
    /// sprite, and App.MusicEnabled is left unchanged. For example, audio off with music on gives a
    /// toggle value of false.
    /// </summary>
    private void UpdateMusicToggle()
    {
        _musicToggle.enabled = App.AudioEnabled;
        _musicToggle.value = App.MusicEnabled && App.AudioEnabled;
        _musicDisabledSprite.gameObject.SetActive(!App.AudioEnabled);
    }

    public void BackPressed()
    {
        if (EventBackPressed != null)
        {
            EventBackPressed();
        }
    }

    public void RestorePurchasesPressed()
    {
        if (EventRestorePurchasesPressed != null)
            EventRestorePurchasesPressed();
    }

    public void AudioPressed()
    {
        // UIToggle.current is the toggle whose change triggered this callback.
        App.AudioEnabled = UIToggle.current.value;
        UpdateMusicToggle();
    }

    public void MusicPressed()
    {
        App.MusicEnabled = UIToggle.current.value;
    }

    /// <summary>
    /// Re-enables the social button and refreshes its label once a login attempt finishes, whatever
    /// the result.
    /// </summary>
    void SocialLoginFinished(bool result)
    {
        _googlePlayButton.GetComponent<UIButton>().isEnabled = true;

        UpdateUI();
    }
}
