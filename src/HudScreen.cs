/*
 * Runs the in-flight heads-up display. Gameplay code pushes flight readings, objectives, timers
 * and rewards in through the public setters, and the screen turns them into label text, progress
 * bars, instrument needles and replayed tweens. Player input flows the other way: NGUI button and
 * slider callbacks such as ToggleBrakes or RudderChanged forward to the public Action events,
 * which fire only when a listener is attached. Setup must run before AddFreeFlightObjective or
 * ClearRadarObjectives, because it creates the MissionRadar they use, and UpdateRadar does nothing
 * until it has run. Update eases the rudder back to centre after a drag and fades instruments
 * based on the last altitude passed to SetHudInfo.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HudScreen : UIScreen 
{
	[SerializeField] private UILabel	_speed;
	[SerializeField] private UILabel	_altitude;
	[SerializeField] private UILabel 	_rateofClimb;
	
	[SerializeField] private UILabel 	_currentObjective;
	[SerializeField] private UITweener 	_radioSpeaker;
	[SerializeField] private UILabel	_objectiveTime;
	[SerializeField] private UILabel 	_targetDistance;
	[SerializeField] private UIProgressBar 	_throttleBar;
	[SerializeField] private UIProgressBar 	_rudderBar;
	/// <summary>
	/// Multiplied by Time.deltaTime to give the Lerp factor in Update, so larger values pull the
	/// rudder back to centre faster.
	/// </summary>
	[SerializeField] private float 			_rudderResetFactor;
	
	[SerializeField] private UIButton 		_dropButton;
	[SerializeField] private GameObject 	_landingGearGroup;
	[SerializeField] private UILabel 		_timeScaleLabel;

	[SerializeField] private HudInstrumentNeedle 	_airSpeedKnotsNeedle;
	[SerializeField] private HudInstrumentNeedle 	_altitudeFeedsNeedle;
	[SerializeField] private RadarUIController 		_radarUIController;
	[SerializeField] private AltitudeUIController 		_altitudeUIController;
	[SerializeField] private RelativeAltitudeUIController 		_relativeAltitudeUIController;

	/// <summary>
	/// Played forward once altitude rises above _altitudeToHideInstruments, and played in reverse
	/// once it drops more than 10 below it.
	/// </summary>
	[SerializeField] private UITweener[]	_fadeAfterAltitude;
	[SerializeField] private float 			_altitudeToHideInstruments;

	[SerializeField] private UITweener 	_checkpointFeedback;
	[SerializeField] private UITweener 	_tryAgainFeedback;
	[SerializeField] private UITweener 	_missionCompletedFeedback;
	[SerializeField] private UILabel 	_missionCompletedPrizeLabel;
	[SerializeField] private UILabel 	_missionCompletedXpLabel;
	[SerializeField] private UITweener 	_passengerFluxFeedback;
	[SerializeField] private UILabel 	_passengerFluxLabel;
	[SerializeField] private UILabel 	_passengerFluxBoardLabel;

	/// <summary>
	/// UpdateRadar divides _viewDistance by the current scale (1 to 3) to get the world range
	/// shown, then divides this by that range to get radar units per world unit.
	/// </summary>
	[SerializeField] private float 		_radarSize;
	[SerializeField] private float 		_viewDistance;

	[SerializeField] private UISprite 		_targetFocus;
	[SerializeField] private UIRoot 		_UIRoot;
	[SerializeField] private GameObject 	_breakAlert;
	[SerializeField] private GameObject 	_landingGearAlert;

	[SerializeField] private UISprite 		_breaksButton;
	[SerializeField] private GameObject		_breaksGroup;
	[SerializeField] private UISprite		_landingGeardButton;
	/// <summary>
	/// Only the names of these two textures are used, as sprite names for the brake and landing
	/// gear buttons.
	/// </summary>
	[SerializeField] private Texture		_deactivatedButton;
	[SerializeField] private Texture 		_activatedButton;
	[SerializeField] private UILabel 		_passengerCounterLabel;

	//FreeFlight HUD
	[SerializeField] private GameObject		_cashGained;
	[SerializeField] private UILabel		_cashGainedLabel;
	[SerializeField] private TweenPosition	_cashGainedTweenPos;
	[SerializeField] private TweenAlpha		_cashGainedTweenAlpha;

	[SerializeField] private GameObject		_xpGained;
	[SerializeField] private UILabel		_xpGainedLabel;
	[SerializeField] private TweenPosition	_xpGainedTweenPos;
	[SerializeField] private TweenAlpha		_xpGainedTweenAlpha;

	[SerializeField] private GameObject		_missionSpot;

	[SerializeField] private UILabel		_racePositionLabel;

	[SerializeField] private UITweener		_collectStarFeedback;
	
	//Power Up
	[SerializeField] private GameObject _powerUpButton;

	[SerializeField] private GameObject		_missionProgress;
	[SerializeField] private UIProgressBar	_progressBar;
	[SerializeField] private UILabel		_percentageLabel;

	[SerializeField] private UILabel		_engineFailLabel;
	[SerializeField] private GameObject		_wingAngle;
	[SerializeField] private UISprite		_greenLabel;
	[SerializeField] private UISprite		_yellowLabel;
	[SerializeField] private UISprite		_redLabel;
	[SerializeField] private UISprite 		_wingNeedle;
	[SerializeField] private GameObject		_gliderWind;
	[SerializeField] private GameObject		_gliderFlyAgain;

	[SerializeField] private GameObject		_raceCountdown;

	public Action<bool> 	EventToggleEngines;
	public Action<bool> 	EventToggleBrakes;
	public Action<bool> 	EventToggleLandingGear;
	public Action<float> 	EventThrottleChanged;
	public Action<float> 	EventRudderChanged;
	public Action 			EventTogglePause;
	public Action 			EventDropPressed;
	public Action 			EventToggleTimeScale;
	public Action			EventGliderFlyAgainPressed;
	public Action			EventPowerUpButtonPressed;

	/// <summary>
	/// Set when a rudder drag ends, and cleared when a drag starts or once Update has snapped the
	/// bar back to 0.5.
	/// </summary>
	bool			_resetRudder  = false;

	/// <summary>
	/// Created in Setup and null until then.
	/// </summary>
	MissionRadar 	_missionRadar = null;
	/// <summary>
	/// Tracks whether the fade tweens are in their faded state, so Update plays them only when the
	/// state changes rather than every frame.
	/// </summary>
	bool 			_InstrumentsFaded = false;
	/// <summary>
	/// Last altitude from SetHudInfo, which Update compares with the hide threshold.
	/// </summary>
	float 			_relativeAltitude = 0;
	/// <summary>
	/// Cycles through 1, 2 and 3 in ChangeRadarSize, starting from the value passed to Setup.
	/// </summary>
	int 			_currentRadarViewScale;

	bool _useRelativeAltitude;
	float _maxAltitude;

	UIRoot _mRoot;
	/// <summary>
	/// Converts screen pixels to NGUI virtual units. With activeHeight 720 on a 1080-pixel screen
	/// the ratio is about 0.667, so a 1920 pixel width becomes 1280.
	/// </summary>
	float _ratio;
	float _width;
	float _height;

	/// <summary>
	/// Local on/off state for the brake and gear toggles. Each press sends the opposite of the
	/// current value.
	/// </summary>
	bool 			_breaking = false;
	bool 			_landing = false;

	Transform		_targetFocusTransform;

	bool _showProgress;

	/// <summary>
	/// Localized format strings filled in by Setup. SetTargetDistance passes the floored distance
	/// as argument {0}.
	/// </summary>
	String 			_distanceTextClose;
	String 			_distanceTextFar;
	String 			_distanceTextGood;

	public void SetMaxRelativeAltitude(float altitude)
	{
		// A positive altitude switches to the relative gauge, scaled against that maximum. Zero or
		// a negative value shows the absolute altitude gauge instead.
		_useRelativeAltitude = altitude > 0;
		_maxAltitude = altitude;
		_altitudeUIController.gameObject.SetActive(!_useRelativeAltitude);
		_relativeAltitudeUIController.gameObject.SetActive(_useRelativeAltitude);
	}

	void 	Start() 
	{
		// 0.5 is the slider's centre, which RudderChanged maps to a rudder value of 0.
		_rudderBar.value = 0.5f;
		SetDropButtonActive(false);

		_mRoot = NGUITools.FindInParents<UIRoot>(gameObject);
		_ratio = (float)_mRoot.activeHeight / Screen.height;
		_width = Mathf.Ceil(Screen.width * _ratio);
		_height = Mathf.Ceil(Screen.height * _ratio);

		_targetFocusTransform = _targetFocus.transform;

		// The star feedback stays hidden until ShowCollectStar turns it on, and
		// CollectStarTweenFinished hides it again.
		_collectStarFeedback.gameObject.SetActive(false);
	}

	public void Setup(List<MissionObjective> objectives, List<VisibleOnRadar> visibleOnRadar, int initialRadaScale) 
	{
		_missionRadar = new MissionRadar(objectives, visibleOnRadar);
		_currentRadarViewScale = initialRadaScale;
		_radarUIController.UpdateScaleLabel(_currentRadarViewScale);

		// Both needles are optional; they are null-checked here and again in SetHudInfo.
		if(_airSpeedKnotsNeedle != null)
		{
			_airSpeedKnotsNeedle.Init();
		}
		if(_altitudeFeedsNeedle != null)
		{
			_altitudeFeedsNeedle.Init();
		}

		_distanceTextClose = Localization.Get("HudDistanceTargetClose");
		_distanceTextFar = Localization.Get("HudDistanceTargetFar");
		_distanceTextGood = Localization.Get("HudDistanceTargetGood");
	}

	public void AddFreeFlightObjective(FreeFlightObjective objective)
	{
		_missionRadar.AddFreeFlightObjective(objective);
	}

	public void ClearRadarObjectives()
	{
		_missionRadar.ClearObjectives();
	}

	void OnEnable()
	{
		// The drag-finished handler is attached only while the screen is enabled and removed in
		// OnDisable, so re-enabling does not stack a second subscription.
		_rudderBar.onDragFinished += RudderDragFinished;
	}

	void OnDisable()
	{
		_rudderBar.onDragFinished -= RudderDragFinished;
	}

	public void SetHudInfo(float speed, float altitude, float rateofClimb)
	{
		if(_airSpeedKnotsNeedle != null)
		{
			// The airspeed needle gets the speed, and the altitude needle gets the altitude in
			// thousands; both also get the raw altitude as a second argument.
			_airSpeedKnotsNeedle.SetNeedleValue(speed, altitude);
		}
		if(_altitudeFeedsNeedle != null)
		{
			_altitudeFeedsNeedle.SetNeedleValue((altitude / 1000f), altitude);
		}
		_relativeAltitude = altitude;
		// The "0000" format pads to four digits, so 87.9 floors to 87 and shows as "0087"; values
		// of 10000 or more print in full.
		_speed.text = String.Format("{0:0000}", Mathf.FloorToInt(speed));

		if(_useRelativeAltitude)
		{
			_relativeAltitudeUIController.SetInfo(altitude, _maxAltitude);
		}
		else
		{
			// The absolute gauge receives twice the altitude.
			_altitudeUIController.SetInfo(altitude*2);
		}

		if(_rateofClimb != null)
		{
			_rateofClimb.text = String.Format("{0:0000}", Mathf.FloorToInt(rateofClimb));
		}

	}

	public void ShowCheckPoint()
	{
		// ResetToBeginning before PlayForward restarts the tween from its first frame, so repeated
		// checkpoints replay it even while it is still running.
		_checkpointFeedback.ResetToBeginning();
		_checkpointFeedback.PlayForward();
	}

	public void ShowMissionCompleted(int prize, int xp)
	{
		_missionCompletedFeedback.ResetToBeginning();
		_missionCompletedFeedback.PlayForward();
		// N0 adds group separators and drops decimals, so 12500 shows as "12,500" in cultures that
		// use a comma.
		_missionCompletedPrizeLabel.text = String.Format("{0:N0}", prize);
		if(xp > 0)
		{
			// The bracket codes are NGUI colour markup around "XP". An xp of zero or less hides
			// the label instead.
			_missionCompletedXpLabel.text = "+ " + xp.ToString() + "[2CAAD4]XP[-]";
			_missionCompletedXpLabel.gameObject.SetActive(true);
		}
		else
		{
			_missionCompletedXpLabel.gameObject.SetActive(false);
		}
	}

	public void ShowPassengerFlux(int passenger, bool boarding)
	{
		if(boarding)
			_passengerFluxBoardLabel.text = Localization.Get("HudPasengersOnBoard");
		else
			_passengerFluxBoardLabel.text = Localization.Get("HudPasengersDelivered");

		_passengerFluxFeedback.ResetToBeginning();
		_passengerFluxFeedback.PlayForward();
		_passengerFluxLabel.text = String.Format("{0:N0}", passenger);
	}

	public void ShowCollectStar()
	{
		_collectStarFeedback.gameObject.SetActive(true);

		// Removing the handler before adding it means repeated calls do not register
		// CollectStarTweenFinished more than once.
		EventDelegate.Remove(_collectStarFeedback.onFinished, CollectStarTweenFinished);
		_collectStarFeedback.ResetToBeginning();
		_collectStarFeedback.PlayForward();
		EventDelegate.Add(_collectStarFeedback.onFinished, CollectStarTweenFinished);
	}

	public void CollectStarTweenFinished()
	{
		_collectStarFeedback.gameObject.SetActive(false);
	}

	public void ShowTryAgain()
	{
		_tryAgainFeedback.ResetToBeginning();
		_tryAgainFeedback.PlayForward();
	}

	public void SetDropButtonActive(bool active)
	{
		_dropButton.gameObject.SetActive(active);
	}

	public void SetLandingGearButtonActive(bool active)
	{
		_landingGearGroup.SetActive(active);
	}

	public void	SetCurrentObjectiveDescription(string description, bool radarAlert)
	{
		// The label is first laid out at its natural width to measure the text. If it comes out
		// wider than 580, it is fixed at 580 wide, wraps by growing in height, and its left anchor
		// is offset by 60.
		_currentObjective.overflowMethod = UILabel.Overflow.ResizeFreely;
		_currentObjective.text = description;
		_currentObjective.CalculateBounds();

		if(_currentObjective.width > 580)
		{
			_currentObjective.overflowMethod = UILabel.Overflow.ResizeHeight;
			_currentObjective.width = 580;
			_currentObjective.leftAnchor.absolute = 60;
		}

		_radioSpeaker.ResetToBeginning();
		_radioSpeaker.PlayForward();

		if(radarAlert)
		{
			_radarUIController.PlayRadarAlert();
		}
	}

	public void SetTargetDistanceVisible(bool visible)
	{
		// SetActive is called only when the visible state actually changes.
		if(visible && _targetDistance.gameObject.activeSelf == false)
		{
			_targetDistance.gameObject.SetActive(true);
		}

		if(!visible && _targetDistance.gameObject.activeSelf == true)	
		{
			_targetDistance.gameObject.SetActive(false);
		}
	}

	public void SetTargetDistance(float distance, bool tooClose, bool tooFar)
	{
		// tooClose takes precedence over tooFar, and neither flag selects the "good" format; 152.7
		// is floored to 152 in every case.
		if(tooClose)
		{
			_targetDistance.text = String.Format(_distanceTextClose, Mathf.FloorToInt(distance));
		}
		else if(tooFar)
		{
			_targetDistance.text = String.Format(_distanceTextFar, Mathf.FloorToInt(distance));
		}
		else
		{
			_targetDistance.text = String.Format(_distanceTextGood, Mathf.FloorToInt(distance));
		}
	}

	public void SetMissionProgressVisible(bool visible)
	{
		// The activeSelf checks limit SetActive to real state changes.
		if(visible && _missionProgress.gameObject.activeSelf == false)
		{
			_missionProgress.gameObject.SetActive(true);
		}

		if(!visible && _missionProgress.gameObject.activeSelf == true)	
		{
			_missionProgress.gameObject.SetActive(false);
		}
	}

	public void SetMissionProgress(float progress)
	{
		_progressBar.value = progress;
		// Progress is expected in 0 to 1: 0.456 becomes 45.6, rounds to 46, and shows as "46%".
		_percentageLabel.text = Mathf.RoundToInt(progress * 100).ToString() + "%";
	}

	public void SetTargetTimeVisible(bool visible)
	{
		_objectiveTime.gameObject.SetActive(visible);
	}

	public void SetTargetTime(float time)
	{
		// Only the Minutes and Seconds parts are formatted, so 75.4 seconds shows 1 and 15, and
		// any whole hours are not displayed. Times under 11 seconds use the hurry text.
		TimeSpan t = TimeSpan.FromSeconds(time);
		if (time < 11)
		{
			_objectiveTime.text = String.Format(Localization.Get("HudRemaningTimeHurry"), t.Minutes, t.Seconds);
		}
		else
		{
			_objectiveTime.text = String.Format(Localization.Get("HudRemaningTime"), t.Minutes, t.Seconds);
		}
	}

	public void SetThrottle(float value)
	{
		_throttleBar.value = value;
	}
	
	public void SetThrottleState(bool state)
	{
		_throttleBar.gameObject.SetActive(state);	
	}

	public void EnableThrottle(bool state)
	{
		// Turns input on or off by toggling every child BoxCollider2D and dims the bar to half
		// alpha. Visibility is left to SetThrottleState.
		foreach(BoxCollider2D box2d in _throttleBar.gameObject.GetComponentsInChildren<BoxCollider2D>())
		{
			box2d.enabled = state;
		}

		_throttleBar.gameObject.GetComponent<UISprite>().alpha = state ? 1f : 0.5f;
	}

	public void ShowRudder(bool visible)
	{
		_rudderBar.gameObject.SetActive(visible);
	}

	public void ToggleEngines()
	{
		if(EventToggleEngines != null)
		{
			// UIToggle.current is set by NGUI only while a toggle is dispatching its change event,
			// so this must be called from that callback.
			EventToggleEngines(UIToggle.current.value);
		}
	}

	public void ToggleBrakes()
	{
		if(EventToggleBrakes != null)
		{
			// The listener gets the new state before the sprite and flag flip. With no listener
			// attached, nothing changes and the button keeps its look.
			EventToggleBrakes(!_breaking);
			if(!_breaking)
			{
				_breaksButton.spriteName = _activatedButton.name;
				_breaking = true;
			}
			else
			{
				_breaksButton.spriteName = _deactivatedButton.name;
				_breaking = false;
			}
		}
	}

	public void ToggleLandingGear()
	{
		if(EventToggleLandingGear != null)
		{
			// Same flip pattern as ToggleBrakes, using the landing gear button and the _landing
			// flag.
			EventToggleLandingGear(!_landing);
			if(!_landing)
			{
				_landingGeardButton.spriteName = _activatedButton.name;
				_landing = true;
			}
			else
			{
				_landingGeardButton.spriteName = _deactivatedButton.name;
				_landing = false;
			}
		}
	}

	public void SetupPowerup(PowerupData powerupData)
	{
		// Null data or a locked power-up hides the button.
		if(powerupData != null && powerupData.HasUnlocked)
		{
			_powerUpButton.GetComponent<UITexture>().mainTexture = powerupData.Thumbnail;
			_powerUpButton.SetActive(true);
		}
		else
		{
			_powerUpButton.SetActive(false);
		}
	}

	public void PowerUpButtonPressed()
	{
		if(EventPowerUpButtonPressed != null)
		{
			EventPowerUpButtonPressed();
		}
	}
	
	public void ThrottleChanged()
	{
		if(EventThrottleChanged != null)
		{
			EventThrottleChanged(_throttleBar.value);
		}
	}		

	public void RudderChanged()
	{
		if(EventRudderChanged != null)
		{
			// Maps slider range 0 to 1 onto -1 to 1, so 0.25 gives -0.5 and the centre 0.5 gives
			// 0.
			EventRudderChanged((_rudderBar.value * 2 - 1));
		}
	}

	public void RudderDragStarted()
	{
		_resetRudder = false;
	}

	public void RudderDragFinished()
	{
		_resetRudder = true;
	}

	public void TogglePause()
	{
		if(EventTogglePause != null)
		{
			EventTogglePause();
		}
	}	

	public void ToggleTimeScale()
	{
		if(EventToggleTimeScale != null)
		{	
			
			EventToggleTimeScale();
			// Read after the event so it shows the time scale the listener just set, truncated to
			// an integer: 2.0 gives "x2" and 0.5 gives "x0".
			_timeScaleLabel.text = "x" + (int)Time.timeScale;
		}
	}	

	public void Drop()
	{
		if(EventDropPressed != null)
		{
			EventDropPressed();
		}
	}

	public void UpdateRadar(Vector2 radarCenter, float headingDegrees)
	{
		if(_missionRadar != null)
		{
			// With _viewDistance 3000 and scale 2, the range is 1500 world units; a _radarSize of
			// 150 then gives 0.1 radar units per world unit.
			_radarUIController.UpdateRadar(_missionRadar.GetRadarItems(radarCenter, _viewDistance / _currentRadarViewScale, _radarSize / (_viewDistance / _currentRadarViewScale)), headingDegrees);
		}
	}

	public void ChangeRadarSize()
	{
		_currentRadarViewScale ++ ;
		// Wraps 3 back to 1, so presses cycle 1, 2, 3, 1.
		if(_currentRadarViewScale > 3)
		{
			_currentRadarViewScale = 1;
		}
		_radarUIController.UpdateScaleLabel(_currentRadarViewScale);
	}

	void 	Update()
	{
		if(_resetRudder)
		{
			// Each frame moves part of the way to centre and never lands exactly on it, so the
			// value is snapped to 0.5 once it is within 0.005.
			_rudderBar.value = Mathf.Lerp(_rudderBar.value, 0.5f, Time.deltaTime * _rudderResetFactor);
			if(_rudderBar.value < 0.505f && _rudderBar.value > 0.495f)
			{
				_rudderBar.value = 0.5f;
				_resetRudder = false;
			}
		}

		// Fading happens above the threshold, but unfading waits until 10 below it, so hovering
		// near the threshold does not make the instruments flicker.
		if(_relativeAltitude > _altitudeToHideInstruments)
		{	
			if(!_InstrumentsFaded)
			{
				_InstrumentsFaded = true;
				foreach(UITweener tween in _fadeAfterAltitude)
				{
					tween.Play(true);
				}
			}
		}
		else
		{
			if(_relativeAltitude < (_altitudeToHideInstruments - 10) && _InstrumentsFaded)
			{
				_InstrumentsFaded = false;
				foreach(UITweener tween in _fadeAfterAltitude)
				{
					tween.Play(false);
				}
			}
		}
	}
	
	public void UpdateTargetFocus(Vector3 targetPos)
	{
		if(_targetFocus.gameObject.activeSelf && _targetFocusTransform)
		{
			// World position becomes screen pixels; scaling by _ratio and subtracting half the UI
			// size gives coordinates centred on the screen. On 1920x1080 with ratio 0.667, the
			// screen centre (960,540) maps to (0,0).
			Vector3 focusPos = Camera.main.WorldToScreenPoint(targetPos);
				
			focusPos.y = focusPos.y * _ratio - _height*0.5f;
			focusPos.x = focusPos.x * _ratio - _width*0.5f;

			// A negative z means the target is behind the camera, so the sprite is hidden there
			// but its position still updates.
			if(focusPos.z < 0)
			{
				_targetFocus.enabled = false;
			}
			else
			{
				_targetFocus.enabled = true;
			}

			focusPos.z = 1f;
			// Moving 80% of the way each call smooths out jitter in the marker.
			_targetFocusTransform.localPosition = Vector3.Lerp(_targetFocusTransform.localPosition, focusPos, 0.8f);
		}
	}

	public void SetTargetFocusState(bool active)
	{
		_targetFocus.gameObject.SetActive(active);
	}

	public void SetBreakAlertState(bool state)
	{
		// SetActive is called only when the state differs.
		if(_breakAlert.activeSelf != state)
		{
			_breakAlert.SetActive(state);
		}
	}

	public void SetLandingGearAlertState(bool state)
	{
		if(_landingGearAlert.activeSelf != state)
		{
			_landingGearAlert.SetActive(state);
		}
	}

	public void SetPassengerCounterState(bool state)
	{
		if(_passengerCounterLabel.gameObject.activeSelf != state)
		{
			_passengerCounterLabel.gameObject.SetActive(state);
		}
	}

	public void UpdatePassengerCounter(int partial, int total)
	{
		// Only the total is shown.
		_passengerCounterLabel.text = total.ToString();
	}

	public void SetEngineFailLabelState(bool state)
	{
		_engineFailLabel.gameObject.SetActive(state);
	}

	public void SetWingAngleState(bool state, float maxAngle = 0)
	{
		_wingAngle.gameObject.SetActive(state);
		// maxAngle 70 gives a green fill of 36/180 = 0.2 and a yellow fill of 54/180 = 0.3, while
		// red is always 0.5. The default of 0 gives negative green and yellow fills.
		_greenLabel.fillAmount = (maxAngle - 34) / 180f;
		_yellowLabel.fillAmount = (maxAngle - 16) / 180f;
		_redLabel.fillAmount = .5f;
	}

	public void SetGliderWindState(bool state)
	{
		_gliderWind.SetActive(state);
	}

	public void UpdateWingAngle(float angle)
	{
		// Sets the needle's world rotation about Z directly to the angle in degrees.
		_wingNeedle.transform.eulerAngles = new Vector3(0,0,angle);
	}


	public void GainedCash(float cashGained)
	{
		_cashGained.SetActive(true);
		// The float uses default formatting, so 12.5 shows as "+12.5".
		_cashGainedLabel.text = "+" + cashGained;

		// Both tweens are reset before either plays, so they restart together from their first
		// frame.
		_cashGainedTweenAlpha.ResetToBeginning();
		_cashGainedTweenPos.ResetToBeginning();

		_cashGainedTweenAlpha.PlayForward();
		_cashGainedTweenPos.PlayForward();
	}

	/// <summary>
	/// Counterpart to GainedCash that hides the group again.
	/// </summary>
	public void FinishedGainedCash()
	{
		_cashGained.SetActive(false);
	}

	public void GainedXp(int xpGained)
	{
		_xpGained.SetActive(true);
		_xpGainedLabel.text = "+" + xpGained.ToString() + " [2CAAD4]XP[-]";

		_xpGainedTweenAlpha.ResetToBeginning();
		_xpGainedTweenPos.ResetToBeginning();
		
		_xpGainedTweenAlpha.PlayForward();
		_xpGainedTweenPos.PlayForward();
	}

	public void FinishedGainedXp()
	{
		_xpGained.SetActive(false);
	}

	public void CreateHudIcon(Transform target)
	{
		// Each call clones a new icon under this screen, resets it to the local origin and unit
		// scale, and hands the target to its WorldToScreenIcon. Nothing here removes the icons.
		GameObject icon = Instantiate(_missionSpot) as GameObject;
		icon.SetActive(true);
		icon.transform.parent = transform;
		icon.transform.localPosition = Vector3.zero;
		icon.transform.localScale = Vector3.one;
		icon.GetComponent<WorldToScreenIcon>().SetTarget(target);
	}

	public void ChangePosition(int position)
	{
		if(_racePositionLabel.gameObject.activeSelf == false)
		{
			_racePositionLabel.gameObject.SetActive(true);
		}

		// Positions of 4 or more, and 0 or negative values, all use the fourth suffix.
		if(position == 1)
		{
			_racePositionLabel.text = position.ToString() + Localization.Get("HudRaceAbreviationFirst");
		}
		else if(position == 2)
		{
			_racePositionLabel.text = position.ToString() + Localization.Get("HudRaceAbreviationSecond");
		}	
		else if(position == 3)
		{
			_racePositionLabel.text = position.ToString() + Localization.Get("HudRaceAbreviationThird");
		}
		else
		{
			_racePositionLabel.text = position.ToString() + Localization.Get("HudRaceAbreviationForth");
		}
	}

	public void GliderFlyAgainState(bool state)
	{
		_gliderFlyAgain.SetActive(state);

		if(state)
		{
			// Both tweens restart from the beginning each time the prompt is shown.
			_gliderFlyAgain.GetComponent<TweenAlpha>().ResetToBeginning();
			_gliderFlyAgain.GetComponent<TweenScale>().ResetToBeginning();
			
			_gliderFlyAgain.GetComponent<TweenAlpha>().PlayForward();
			_gliderFlyAgain.GetComponent<TweenScale>().PlayForward();
		}
	}

	public void GliderFlyAgainPressed()
	{
		if(EventGliderFlyAgainPressed != null)
		{
			EventGliderFlyAgainPressed();
		}
		// The prompt hides after the event fires, whether or not anyone is listening.
		GliderFlyAgainState(false);
	}

	public void SetBreaksGroupState(bool state)
	{
		_breaksGroup.SetActive(state);
	}

	public void StartRaceCountdown(uint from, uint to)
	{
		// Throttle input stays locked until the countdown ends. EndRaceCountDown then re-enables
		// it and unsubscribes itself, so each countdown calls it once.
		EnableThrottle(false);
		_raceCountdown.SetActive(true);
		_raceCountdown.GetComponent<RaceCountdown>().StartCountdown(from, to);
		_raceCountdown.GetComponent<RaceCountdown>().CountdownEnded += EndRaceCountDown;
	}

	void EndRaceCountDown()
	{
		// Combines region and level as 10 × region + level, so region 0 level 2 gives 2 and region
		// 1 level 2 gives 12.
		int selectedlevel = 10 * App.User.Regions.Selected.Number + App.User.Regions.SelectedLevel.Number;
		if (selectedlevel == 2) {
			TipSystemManager.ShowTip ("Accelerate", 0f);
			// Hooks into the screen's own throttle event, next to any outside listeners, so the
			// tip can be hidden once the player accelerates.
			EventThrottleChanged += ThrottleChange;
		}
		EnableThrottle(true);
		_raceCountdown.GetComponent<RaceCountdown>().CountdownEnded -= EndRaceCountDown;
	}

	void ThrottleChange (float value)
	{
		// At 0.8 or more on the 0 to 1 slider the tip hides and the handler removes itself, so
		// this check happens only once.
		if (value >= 0.8) {
			TipSystemManager.Hide ("Accelerate", 0f);
			EventThrottleChanged -= ThrottleChange;
		}
	}
}
