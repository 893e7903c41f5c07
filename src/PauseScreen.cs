/*
 * Runs the in-mission pause menu: it shows the coin balance, the freeflight or mission button
 * group and the current control type. Each button press is forwarded through a public Action to
 * whatever subscribed. The coin label follows App.User.EventSoftCurrencyChanged from Awake until
 * OnDestroy. Enabling the screen requests a delayed full-screen ad, and disabling it cancels the
 * pause ad. Control changes raise their event first, then are written to App.User and saved.
 */
using System;
using UnityEngine;

public class PauseScreen : UIScreen
{
    [SerializeField]
    private UILabel _coinsLabel;

    [SerializeField]
    private GameObject _controlArcadeOn;

    [SerializeField]
    private GameObject _controlArcadeOff;

    [SerializeField]
    private GameObject _controlSimulationOn;

    [SerializeField]
    private GameObject _controlSimulationOff;

    [SerializeField]
    private GameObject _calibrateFeedback;

    [SerializeField]
    private GameObject _freeflightGroup;

    [SerializeField]
    private GameObject _missionsGroup;

    public Action EventCalibrate;

    public Action EventExitMission;

    public Action EventRestartMission;

    public Action EventTogglePause;

    public Action EventSetControlArcade;

    public Action EventSetControlSimulation;

    public void Show(bool freeflight)
    {
        // Only one of the two button groups is visible, chosen by freeflight.
        _freeflightGroup.SetActive(freeflight);
        _missionsGroup.SetActive(!freeflight);
        base.Show();
    }

    private void Awake()
    {
        UpdateValues();

        SetControlType(App.User.ControlTypeArcade);

        // Subscribed for the screen's whole lifetime, not only while it is enabled, so the label
        // stays current while the screen is hidden.
        App.User.EventSoftCurrencyChanged += SoftCurrencyChanged;
    }

    private void OnDestroy()
    {
        Debug.Log("+++ PauseScreen.OnDestroy()");
        
        // Skips unsubscribing when App.User is null at teardown.
        if (App.User != null)
        {
            App.User.EventSoftCurrencyChanged -= SoftCurrencyChanged;
        }
    }

    private void OnEnable()
    {
        // Requested on every enable and paired with CancelPauseAd in OnDisable.
        AdVedioCallBack.Instance.ShowDelayFullScreen("11");
        Debug.Log("+++ PauseScreen.OnEnable()");
        _calibrateFeedback.SetActive(false);
    }

    private void SoftCurrencyChanged(int total, int added)
    {
        UpdateValues();
    }

    private void UpdateValues()
    {
        _coinsLabel.text = string.Format("{0:N0}", App.User.SoftCurrency);
    }

    private void SetControlType(bool arcade)
    {
        _controlArcadeOn.SetActive(arcade);
        _controlArcadeOff.SetActive(!arcade);
        _controlSimulationOn.SetActive(!arcade);
        _controlSimulationOff.SetActive(arcade);
    }

    [ContextMenu("Arcade Control")]
    public void SetControlArcade()
    {
        SetControlType(true);

        // Listeners are told of the change before the choice is saved.
        if (EventSetControlArcade != null)
        {
            EventSetControlArcade();
        }

        App.User.ControlTypeArcade = true;
        App.SaveGame();
    }

    [ContextMenu("Simulation Control")]
    public void SetControlSimulation()
    {
        SetControlType(false);

        if (EventSetControlSimulation != null)
        {
            EventSetControlSimulation();
        }

        App.User.ControlTypeArcade = false;
        App.SaveGame();
    }

    public void Calibrate()
    {
        // Turning the feedback off and then on runs OnDisable and OnEnable on its components again
        // on every press, even if it was already showing.
        _calibrateFeedback.SetActive(false);
        _calibrateFeedback.SetActive(true);

        if (EventCalibrate != null)
        {
            EventCalibrate();
        }
    }

    public void ExitMission()
    {
        if (EventExitMission != null)
        {
            EventExitMission();
        }
    }

    public void RestartMission()
    {
        if (EventRestartMission != null)
        {
            EventRestartMission();
        }
    }

    public void TogglePause()
    {
        if (EventTogglePause != null)
        {
            EventTogglePause();
        }
    }
    public void OnDisable()
    {
        AdVedioCallBack.Instance.CancelPauseAd();
        Debug.Log("+++ PauseScreen.OnDisable()");
    }
}
