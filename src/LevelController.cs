/*
 * Runs one level of a flight game. Awake finds the scene's mission or free-flight controller,
 * spawner, map bounds and other helpers, then subscribes to the HUD, pause, result screens and
 * gameplay events. LevelLoaded starts an overview coroutine that spawns the airplane, fades to
 * black and hands control to StartMission or StartFreeFlight. Each frame, Update feeds the HUD,
 * checks tutorial triggers, streams detail objects in and out of nearby space-subdivision regions
 * a few at a time, and counts down the out-of-bounds and over-altitude timers that end in a
 * failure screen. The turbulence, crosswind and altitude coroutines keep running while their flag
 * fields stay true. Pausing is split into a logic part and a UI part so that failures, popups and
 * level-ups can freeze play without showing the pause screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class LevelController : MonoBehaviour {
    /// <summary>
    /// Seconds the plane may stay outside the map bounds. OutOfBounds copies this into _remaning,
    /// and Update counts it down to a failure.
    /// </summary>
    [SerializeField]
    private float _outOfBoundsTime = 20f;

    /// <summary>
    /// Seconds the plane may stay above the mission's altitude ceiling. AltitudeCheck copies this
    /// into _altitudeTimer when it first sees the plane over the limit.
    /// </summary>
    [SerializeField]
    private float _maxAltitudeTime = 10f;

    /// <summary>
    /// Passed, together with the airplane position, to the navigator's UpdateSurroundingRegions
    /// every frame. It decides which subdivision regions count as surrounding.
    /// </summary>
    [SerializeField]
    private int _mapDetailViewRegions = 1;

    [SerializeField]
    private string _spawnPointTag;

    [SerializeField]
    private HomeScreen _homeScreen;

    [SerializeField]
    private HudScreen _hudScreen;

    [SerializeField]
    private PauseScreen _pauseScreen;

    [SerializeField]
    private MissionCompleteScreen _missionCompleteScreen;

    [SerializeField]
    private MissionFailScreen _missionFailScreen;

    [SerializeField]
    private LevelUpPopup _levelUpPopup;

    [SerializeField]
    private WarningOutOfBounds _warningOutOfBounds;

    [SerializeField]
    private WarningMaxAltitude _warningMaxAltitude;

    [SerializeField]
    private RadioMsgController _radio;

    [SerializeField]
    private CheckpointController _checkpointController;

    [SerializeField]
    private FreeFlightMissionScreen _freeFlightMissionScreen;

    /// <summary>
    /// Price handed to the fail screen for a checkpoint retry.
    /// </summary>
    [SerializeField]
    private int _retryMissionPrice = 10;

    [SerializeField]
    private Framework.AudioClipInfo _radioAudio;

    [SerializeField]
    private Framework.AudioClipInfo _checkpointAudio;

    [SerializeField]
    private Framework.AudioClipInfo _collectStarAudio;

    [SerializeField]
    private Framework.AudioClipInfo _collectBalloonAudio;

    [SerializeField]
    private AudioSource _strongWindAudio;

    /// <summary>
    /// Most elements that ProcessIn and ProcessOut may each create or destroy in one frame.
    /// Elements already in the wanted state do not use up this budget.
    /// </summary>
    private int _InOutAmountPerFrame = 10;

    private SpaceSubdivisionData _subdivisionData;

    private SpaceSubdivisionNavigator _navigator;

    /// <summary>
    /// Regions around the plane, refilled by the navigator every frame through a ref parameter.
    /// </summary>
    private List<SpaceSubdivisionData.SubdivisionRegion> _surroundingRegions;

    /// <summary>
    /// Copy of the surrounding regions taken at the last region change. UpdateDiff compares it with
    /// the new list to find the regions to unload.
    /// </summary>
    private List<SpaceSubdivisionData.SubdivisionRegion> _lastSurroundingRegions;

    /// <summary>
    /// Work queue of regions whose elements ProcessIn instantiates. UpdateDiff rebuilds it on every
    /// region change.
    /// </summary>
    private List<SpaceSubdivisionData.SubdivisionRegion> _regionsDiffIn;

    /// <summary>
    /// Work queue of regions whose elements ProcessOut destroys. It is only cleared once fully
    /// drained, so new outgoing regions are appended to unfinished work.
    /// </summary>
    private List<SpaceSubdivisionData.SubdivisionRegion> _regionsDiffOut;

    private FreeFlightController _freeFlightController;

    private MissionController _missionController;

    /// <summary>
    /// Time scale multiplier that cycles 1, 2, 1 in ToggleTimeScale.
    /// </summary>
    private int _timeScale = 1;

    /// <summary>
    /// Set by Pause and LevelUpPause. While it is true, Update returns at once.
    /// </summary>
    private bool _paused;

    private Airplane _airplane;

    private AirplaneController _airPlaneController;

    private AirplaneSpawner _airplaneSpawner;

    private MapBounds _mapBounds;

    /// <summary>
    /// Seconds left before an out-of-bounds failure. It is only counted down while _outOfBounds is
    /// true.
    /// </summary>
    private float _remaning;

    private bool _outOfBounds;

    private MissionObjective _currentObjective;

    private FollowAirplaneTracker _airplaneTracker;

    private bool _regionJustUnlocked;

    /// <summary>
    /// Mission or objective remaining time captured at the last checkpoint. RetryMission writes it
    /// back.
    /// </summary>
    private float _currentMissionSavedRemaningTime;

    private List<VisibleOnRadar> _visibleOnRadar;

    /// <summary>
    /// True when App.SavedObjectives was set on load. Free flight then starts at the saved spot,
    /// skips the home screen wait and fade-out, and restores the saved objectives.
    /// </summary>
    private bool _returningFromSave;

    /// <summary>
    /// Resume cursors for the streaming queues, kept across frames so a large region can be
    /// processed over several frames.
    /// </summary>
    private int _currentInRegionIndex;

    private int _currentOutRegionIndex;

    private int _currentInElementIndex;

    private int _currentOutElementIndex;

    private int _collectedStars;

    private int _usedRetrys;

    /// <summary>
    /// Tutorial triggers. Each is fed a condition through CheckCondition and calls the OnTutorial
    /// handler assigned in Awake. Trigger 5's Activated flag gates triggers 6 and 7.
    /// </summary>
    private TriggerHelper _tutorial1EndTrigger;

    private TriggerHelper _tutorial2StartTrigger;

    private TriggerHelper _tutorial3StartTrigger;

    private TriggerHelper _tutorial4StartTrigger;

    private TriggerHelper _tutorial5StartTrigger;

    private TriggerHelper _tutorial6StartTrigger;

    private TriggerHelper _tutorial7StartTrigger;

    private TriggerHelper _tutorial8StartTrigger;

    private TriggerHelper _tutorial9StartTrigger;

    private TriggerHelper _tutorial10StartTrigger;

    private TriggerHelper _achievementTrigger;

    /// <summary>
    /// Every FollowTrackAI found in Awake. They are paused and resumed together with the level.
    /// </summary>
    private FollowTrackAI[] _movingObjects;

    /// <summary>
    /// Set when the plane enters the Landing state with brakes off, and cleared when it flies
    /// again. It controls the brake alert.
    /// </summary>
    private bool _landing;

    /// <summary>
    /// Region number times ten plus level number, so level 1 of region 1 gives 11. The tutorial
    /// checks key on values 0, 1, 3 and 11.
    /// </summary>
    private int _currentLevelNumber;

    /// <summary>
    /// Soft currency at the start of the level. CheckEnoughtCoins uses it to detect the moment the
    /// total crosses a plane's price, and raises it after alerting.
    /// </summary>
    private int _startSoftCurrency;

    private BalloonManager _balloonManager;

    private PushUpAirCurrents _airCurrents;

    private Rain _rain;

    /// <summary>
    /// Loop flags for the turbulence, crosswind and altitude coroutines. Clearing one ends its loop
    /// on the next 0.05 s tick.
    /// </summary>
    private bool _turbulence;

    private bool _crosswind;

    private bool _altitudeCheck;

    /// <summary>
    /// True while a model-position restore has been started for the current calm stretch. It keeps
    /// Turbulence from starting a new restore on every tick.
    /// </summary>
    private bool _restoringModelPosition;

    /// <summary>
    /// True while the plane is above the ceiling. _altitudeTimer then counts down in Update.
    /// </summary>
    private bool _isOverMaxAltitude;

    private float _altitudeTimer;

    /// <summary>
    /// Free-flight landing spots, received through EventSpotsLoaded.
    /// </summary>
    private List<MissionSpot> _spots;

    private void Start() {
        // Locks screen rotation for play. Pause re-enables rotation and Resume locks it again.
        App.LockRotation();
    }

    /// <summary>
    /// The altitude check runs only when a mission defines a positive ceiling and a plane exists.
    /// Free flight, which has no mission controller, never starts it.
    /// </summary>
    private void SetupAltitudeCheck() {
        if (_missionController != null && _missionController.MaxAllowedAltitude > 0f && _airplane != null) {
            this._altitudeCheck = true;
            this.StartCoroutine(this.AltitudeCheck());
        }
    }

    /// <summary>
    /// Polls the plane's relative altitude every 0.05 s. Only the first tick above the ceiling
    /// starts the countdown, so staying above does not reset it. Dropping below clears the state,
    /// so the next climb restarts the full _maxAltitudeTime. The countdown itself and the failure
    /// happen in Update, which also clears _altitudeCheck to end this loop.
    /// </summary>
    private IEnumerator AltitudeCheck() {
        while (_altitudeCheck && _airplane != null && _missionController != null && _missionController.MaxAllowedAltitude > 0f) {
            float planeAltitude = this._airplane.GetRelativeAltitude();
            if (planeAltitude > _missionController.MaxAllowedAltitude) {
                if (!this._isOverMaxAltitude) {
                    this._altitudeTimer = this._maxAltitudeTime;
                    this._isOverMaxAltitude = true;
                    this._warningMaxAltitude.Show();
                }
            } else if (this._isOverMaxAltitude) {
                this._isOverMaxAltitude = false;
                this._warningMaxAltitude.Hide();
            }

            yield return new WaitForSeconds(0.05f);
        }

        // Reached when the loop ends, either because Update cleared _altitudeCheck on failure or
        // because the plane or mission controller is gone. The warning is hidden either way.
        this._warningMaxAltitude.Hide();
    }

    private void SetupCrosswind() {
        // Without a plane or a mission crosswind, the flag is cleared so any running Crosswind
        // loop stops.
        if (_missionController != null && _airplane != null && _missionController.Crosswind != null) {
            this._crosswind = true;
            this.StartCoroutine(this.Crosswind());
        } else {
            this._crosswind = false;
        }
    }

    /// <summary>
    /// Within 3000 units of the crosswind's Direction transform, this adds an impulse every 0.05 s
    /// along that transform's negative right axis.
    /// </summary>
    private IEnumerator Crosswind() {
        while (this._crosswind && this._airplane != null && this._missionController != null && this._missionController.Crosswind != null) {
            Transform crosswindDirection = this._missionController.Crosswind.Direction;
            float distance = Vector3.Distance(crosswindDirection.position, this._airplane.transform.position);
            if (distance < 3000f) {
                // The push scales with Intensity times 2500 and with Clamp01(20 - speed along the
                // wind). It is full while the plane moves 19 or less along the wind and drops to
                // zero at 20 or more. Example: Intensity 0.5 gives 1250, and a speed of 19.5
                // halves it to 625.
                float intensity = this._missionController.Crosswind.Intensity * 2500f;
                Vector3 windDirection = -crosswindDirection.right;
                float maxSpeed = 20f;
                float planeSpeed = Vector3.Dot(this._airplane.rigidbody.velocity, windDirection);
                intensity *= Mathf.Clamp01(maxSpeed - planeSpeed);
                this._airplane.rigidbody.AddForce(windDirection * intensity, ForceMode.Impulse);
            }

            yield return new WaitForSeconds(0.05f);
        }
    }

    private void SetupTurbulence() {
        // Clears _restoringModelPosition so the new Turbulence loop can start its own restore when
        // the air calms.
        if (this._missionController != null && this._airplane != null && this._missionController.Turbulence != null) {
            this._turbulence = true;
            this._restoringModelPosition = false;
            this.StartCoroutine(this.Turbulence());
        } else {
            this._turbulence = false;
        }
    }

    /// <summary>
    /// Shakes only the visual Model, not the rigidbody. Each tick adds a random offset inside a
    /// circle of radius factor times Intensity divided by 3 to the model's local position, so
    /// offsets build up until a restore runs.
    /// </summary>
    private IEnumerator Turbulence() {
        while (this._turbulence && this._airplane != null && this._missionController != null && this._missionController.Turbulence != null) {
            float tFactor = this.TurbulenceFactorForAltitude(this._airplane.GetRelativeAltitude());
            // Below a factor of 0.1 the shaking stops and one restore coroutine is started.
            // Climbing back into turbulence clears the flag, so the next calm stretch restores
            // again.
            if (tFactor < 0.1f) {
                if (!this._restoringModelPosition) {
                    this._restoringModelPosition = true;
                    this.StartCoroutine(this.RestorePlaneModelPosition());
                }
            } else {
                this._restoringModelPosition = false;
                float intensity = tFactor * this._missionController.Turbulence.Intensity / 3f;
                Vector2 pos = UnityEngine.Random.insideUnitCircle * intensity;
                this._airplane.Model.transform.localPosition += new Vector3(pos.x, pos.y, 0f);
            }

            yield return new WaitForSeconds(0.05f);
        }

        // Runs when the loop ends, for example when Pause clears _turbulence or the plane leaves
        // Flying. The model is eased back to its rest position.
        this.StartCoroutine(this.RestorePlaneModelPosition());
    }

    /// <summary>
    /// Eases the model from where it is now to local zero in 60 steps of about 1/60 s each. Step i
    /// moves to (i+1)/60 of the way, so the last step lands exactly on zero.
    /// </summary>
    private IEnumerator RestorePlaneModelPosition() {
        Vector3 startPosition = this._airplane.Model.transform.localPosition;
        Vector3 endPosition = new Vector3(0f, 0f, 0f);
        for (int nSteps = 60, i = 0; i < nSteps; i++) {
            float progress = Mathf.Clamp01((float)(i + 1) / nSteps);
            this._airplane.Model.transform.localPosition = Vector3.Lerp(startPosition, endPosition, progress);
            yield return new WaitForSeconds(0.01666667f);
        }
    }

    /// <summary>
    /// Quadratic in altitude, clamped to 0..1. It is zero up to about 592, reaches 0.1 (where
    /// Turbulence starts shaking) near 752, gives 0.265 at 1000, and is capped at 1 by 2000, where
    /// the raw value is 1.055.
    /// </summary>
    private float TurbulenceFactorForAltitude(float altitude) {
        return Mathf.Clamp01(1e-07f * Mathf.Pow(altitude, 2f) + 0.00049f * altitude - 0.325f);
    }

    private void Awake() {
        // Restores full volume and running game time, because Pause and LevelUpPause set
        // AudioListener.volume to 0 and PauseLogic pauses GameTime.
        AudioListener.volume = 1f;
        GameTime.Resume();
        // Baseline for the enough-coins alert in CheckEnoughtCoins.
        _startSoftCurrency = App.User.SoftCurrency;
        _pauseScreen.EventCalibrate += Calibrate;
        _pauseScreen.EventExitMission += ExitMission;
        _pauseScreen.EventRestartMission += RestartMission;
        _pauseScreen.EventTogglePause += ToglePauseGame;
        _pauseScreen.EventSetControlArcade += SetControlArcade;
        _pauseScreen.EventSetControlSimulation += SetControlSimulation;
        _hudScreen.EventThrottleChanged += ThrottleChanged;
        _hudScreen.EventToggleEngines += ToggleEngines;
        _hudScreen.EventToggleBrakes += ToggleBrakes;
        _hudScreen.EventToggleLandingGear += ToggleLandingGear;
        _hudScreen.EventRudderChanged += RudderChanged;
        _hudScreen.EventTogglePause += ToglePauseGame;
        _hudScreen.EventDropPressed += DropPressed;
        _hudScreen.EventToggleTimeScale += ToggleTimeScale;
        _hudScreen.EventPowerUpButtonPressed += TogglePowerUp;
        _missionCompleteScreen.EventContinue += MissionContinue;
        _missionFailScreen.EventContinue += ExitMission;
        _missionFailScreen.EventRestartMission += RestartMission;
        _missionFailScreen.EventRetryMission += RetryMission;
        _checkpointController.OnEnterCheckpoint += OnEnterCheckpoint;

        // Scene lookups. Either a mission controller or a free-flight controller is expected. When
        // both exist, the mission branch below wins.
        _missionController = FindObjectOfType<MissionController>();
        _freeFlightController = FindObjectOfType<FreeFlightController>();
        _airplaneSpawner = FindObjectOfType<AirplaneSpawner>();
        _mapBounds = FindObjectOfType<MapBounds>();
        // Other scene objects are looked up once here. Objects spawned later are not picked up.
        _movingObjects = FindObjectsOfType<FollowTrackAI>();
        _balloonManager = FindObjectOfType<BalloonManager>();
        _airCurrents = FindObjectOfType<PushUpAirCurrents>();
        _rain = FindObjectOfType<Rain>();

        // Creates the tutorial and achievement triggers and wires each to its handler. They are
        // checked from Update and ThrottleChanged.
        _tutorial1EndTrigger = new TriggerHelper();
        _tutorial1EndTrigger.ResultEvent = OnTutorial1Trigger;

        _tutorial2StartTrigger = new TriggerHelper();
        _tutorial2StartTrigger.ResultEvent = OnTutorial2Trigger;

        _tutorial3StartTrigger = new TriggerHelper();
        _tutorial3StartTrigger.ResultEvent = OnTutorial3Trigger;

        _tutorial4StartTrigger = new TriggerHelper();
        _tutorial4StartTrigger.ResultEvent = OnTutorial4Trigger;

        _tutorial5StartTrigger = new TriggerHelper();
        _tutorial5StartTrigger.ResultEvent = OnTutorial5Trigger;

        _tutorial6StartTrigger = new TriggerHelper();
        _tutorial6StartTrigger.ResultEvent = OnTutorial6Trigger;

        _tutorial7StartTrigger = new TriggerHelper();
        _tutorial7StartTrigger.ResultEvent = OnTutorial7Trigger;

        _tutorial8StartTrigger = new TriggerHelper();
        _tutorial8StartTrigger.ResultEvent = OnTutorial8Trigger;

        _tutorial9StartTrigger = new TriggerHelper();
        _tutorial9StartTrigger.ResultEvent = OnTutorial9Trigger;

        _tutorial10StartTrigger = new TriggerHelper();
        _tutorial10StartTrigger.ResultEvent = OnTutorial10Trigger;

        _achievementTrigger = new TriggerHelper();
        _achievementTrigger.ResultEvent = OnAchievementTrigger;

        // Map bounds are optional. Without them the out-of-bounds timer never starts.
        if (_mapBounds != null) {
            _mapBounds.EventOutOfBounds += OutOfBounds;
            _mapBounds.EventBackToBounds += BackToBounds;
        }

        _radio.DisplayMessageEvent += OnRadioMessage;

        // Detail streaming is set up only when a SpacePartition with subdivision data exists.
        // Otherwise _navigator stays null and Update skips streaming.
        SpacePartition spacePartition = FindObjectOfType<SpacePartition>();
        if (spacePartition != null) {
            _subdivisionData = spacePartition.SubdivisionData;
            if (_subdivisionData != null) {
                _navigator = new SpaceSubdivisionNavigator(_subdivisionData);
                _navigator.EventRegionsChanged += OnRegionsChanged;
                _surroundingRegions = new List<SpaceSubdivisionData.SubdivisionRegion>();
                _lastSurroundingRegions = new List<SpaceSubdivisionData.SubdivisionRegion>();
                _regionsDiffIn = new List<SpaceSubdivisionData.SubdivisionRegion>();
                _regionsDiffOut = new List<SpaceSubdivisionData.SubdivisionRegion>();
            }
        }

        // Radar markers are collected once. Free-flight objectives later enable or disable them.
        _visibleOnRadar = new List<VisibleOnRadar>(FindObjectsOfType<VisibleOnRadar>());
        if (_missionController != null) {
            _missionController.EventMissionCompleted += MissionCompleted;
            _missionController.EventObjectiveCompleted += ObjectiveCompleted;
            _missionController.EventObjectiveStarted += ObjectiveStarted;
            _missionController.EventObjectiveTimeOut += ObjectiveTimeOut;
            _missionController.EventMissionTimeOut += MissionTimeOut;
            _missionController.EventStarCollected += StarCollected;

            // Race failure and position events, and the wing-walk failure event, are only
            // subscribed for missions of that kind.
            if (_missionController.IsRace) {
                _missionController.EventObjectiveFailRace += MissionFail;
                _missionController.EventChangedRacePosition += ChangedRacePosition;
            }

            if (_missionController.IsWingWalking) {
                _missionController.EventObjectiveFailWing += MissionFailWing;
            }

            _hudScreen.Setup(_missionController.Objectives, _visibleOnRadar, _missionController.RadarViewScale);
            _hudScreen.SetTargetFocusState(false);
        } else if (_freeFlightController != null) {
            _freeFlightController.EventObjectiveCompleted += FreeflightObjectiveCompleted;
            _freeFlightController.EventObjectiveStarted += FreeflightObjectiveStarted;
            _freeFlightController.EventObjectiveTimeOut += FreeflightObjectiveTimeOut;
            _freeFlightController.EventObjectiveProgress += FreeflightObjectiveProgress;
            _freeFlightController.EventObjectiveProgressPrepare += FreeflightObjectiveProgressPrepare;
            _freeFlightController.EventSpotsLoaded += MissionSpotsLoaded;
            _freeFlightMissionScreen.EventMissionSelected += StartFreeFlightMission;
            // The glider "fly again" button is wired only when the selected airplane is a glider.
            if (App.User.SelectedAirplane.IsGlider) {
                this._hudScreen.EventGliderFlyAgainPressed += ResetGliderFreeFlight;
            }
            _hudScreen.Setup(null, _visibleOnRadar, 1);
            _hudScreen.SetTargetFocusState(false);
        }

        if (_balloonManager != null) {
            _balloonManager.EventBalloonAquired += BalloonCollected;
        }

        // Example: region 1, level 1 gives 11, which is the level CheckTutorial2Conditions checks.
        _currentLevelNumber = (10 * App.User.Regions.Selected.Number) + App.User.Regions.SelectedLevel.Number;
        App.LevelLoaded += LevelLoaded;

        // Enables spherical per-layer culling with the quality setting's terrain detail distances,
        // when a main camera exists.
        if (Camera.main != null) {
            Camera.main.layerCullSpherical = true;
            Camera.main.layerCullDistances = App.Quality.TerrainDetailLayerDistances;
        }
    }

    private void LevelLoaded(string name, int number) {
        // Tips are enabled only on levels 0, 1, 2, 3 and 11, or in any free-flight level.
        TipSystemManager.Enabled = _currentLevelNumber == 0 || _currentLevelNumber == 1 || _currentLevelNumber == 2 || _currentLevelNumber == 3 || _currentLevelNumber == 11 || _freeFlightController != null;
        if (App.SavedObjectives != null) {
            _returningFromSave = true;
        }

        if (_missionController != null) {
            this.StartCoroutine(this.MissionOverview());
        }

        if (_freeFlightController != null) {
            this.StartCoroutine(this.FreeFlightOverview());
            Analytics.StartFreeFlight(0f, App.User.TotalLoons);
        }

        if (_balloonManager != null) {
            _balloonManager.PlaceLoonsRandom();
        }

        // With air currents present, a glider gets the free-flight mission window and randomly
        // placed currents. Other planes have all currents turned off.
        if (_airCurrents != null && App.User.SelectedAirplane.IsGlider) {
            _freeFlightMissionScreen.ShowWindow(true);
            _airCurrents.PlaceCurrentsRandom();
        } else if (_airCurrents != null) {
            _airCurrents.DeactivateAllCurrents();
        }

        if (_returningFromSave) {
            // Finds the spot named by the first saved objective's _from, rebuilds its objective
            // list, and offers it if it is not empty.
            List<FreeFlightObjective> objectives = _freeFlightController.GetMissionSpot(App.SavedObjectives[0]._from).RestoreObjectives(App.SavedObjectives, _freeFlightController);
            if (objectives.Count > 0) {
                _freeFlightMissionScreen.ShowWindow(true);
                _freeFlightMissionScreen.SetUpList(objectives);
            }

            // Cleared so the saved objectives are restored only once.
            App.SavedObjectives = null;
        }
    }

    private void OnDisable() {
        _pauseScreen.EventCalibrate -= Calibrate;
        _pauseScreen.EventExitMission -= ExitMission;
        _pauseScreen.EventTogglePause -= ToglePauseGame;
        _pauseScreen.EventSetControlArcade -= SetControlArcade;
        _pauseScreen.EventSetControlSimulation -= SetControlSimulation;

        _hudScreen.EventThrottleChanged -= ThrottleChanged;
        _hudScreen.EventToggleEngines -= ToggleEngines;
        _hudScreen.EventToggleBrakes -= ToggleBrakes;
        _hudScreen.EventToggleLandingGear -= ToggleLandingGear;
        _hudScreen.EventRudderChanged -= RudderChanged;
        _hudScreen.EventTogglePause -= ToglePauseGame;
        _hudScreen.EventToggleTimeScale -= ToggleTimeScale;
        _hudScreen.EventPowerUpButtonPressed -= TogglePowerUp;

        // Resets the global time scale, which ToggleTimeScale may have left at 2.
        Time.timeScale = 1f;

        _missionCompleteScreen.EventContinue -= MissionContinue;

        _missionFailScreen.EventContinue -= ExitMission;
        _missionFailScreen.EventRestartMission -= RestartMission;
        _missionFailScreen.EventRetryMission -= RetryMission;

        if (_missionController != null) {
            _missionController.EventMissionCompleted -= MissionCompleted;
            _missionController.EventObjectiveCompleted -= ObjectiveCompleted;
            _missionController.EventObjectiveStarted -= ObjectiveStarted;
            _missionController.EventObjectiveTimeOut -= ObjectiveTimeOut;
            _missionController.EventMissionTimeOut -= MissionTimeOut;
        }

        App.LevelLoaded -= LevelLoaded;
    }

    private void StartMission() {
        _landing = false;
        // The HUD timer is set up only after _missionController.StartMission() has run, reading
        // IsTimedMission and RemaningTime from the started mission.
        _missionController.StartMission();

        _hudScreen.SetTargetTimeVisible(_missionController.IsTimedMission);
        if (_missionController.IsTimedMission) {
            _hudScreen.SetTargetTime(_missionController.RemaningTime);
        }

        if (_missionController.IsWingWalking) {
            _hudScreen.SetWingAngleState(true, _missionController.MaxWingAngle);
        }

        // Gliders get air-current enter and exit events for the HUD wind indicator and lose the
        // throttle control.
        if (App.User.SelectedAirplane.IsGlider) {
            PushUpAirTrigger[] triggers = FindObjectsOfType<PushUpAirTrigger>();
            foreach (PushUpAirTrigger glideTrigger in triggers) {
                glideTrigger.EventEnterAirCurrent += EnterAirCurrent;
                glideTrigger.EventExitAirCurrent += ExitAirCurrent;
            }

            _hudScreen.SetThrottleState(false);
        }

        _hudScreen.SetLandingGearButtonActive(!App.User.SelectedAirplane.FixedLandingGear);

        _hudScreen.SetMaxRelativeAltitude(_missionController.MaxAllowedAltitude);

        UpdateRadar();
        _hudScreen.SetupPowerup(App.User.SelectedAirplane.PowerupData);

        // Tutorial
        if (_currentLevelNumber == 0 && !TipSystemManager.IsTipDone("HoldDevice")) {
            StartTakeOffTutorial();
        } else {
            ShowHud();
            if (_missionController.IsRace) {
                _hudScreen.StartRaceCountdown(3, 0);
            }
        }

        // The environment coroutines start last, once the mission and HUD are running.
        SetupTurbulence();
        SetupCrosswind();
        SetupAltitudeCheck();
    }

    private void StartTakeOffTutorial() {
        // Shows the HoldDevice tip, hides it after 3 s, then calls StartAccelerateTutorial by name
        // after 3 s. The string must match that method's name.
        TipSystemManager.ShowTip("HoldDevice", 0f);
        TipSystemManager.Hide("HoldDevice", 3f);
        Invoke("StartAccelerateTutorial", 3f);
    }

    private void StartAccelerateTutorial() {
        // The Accelerate tip is shown only on level 0 while it is not done. The HUD is shown
        // either way.
        if (!TipSystemManager.IsTipDone("Accelerate") && _currentLevelNumber == 0) {
            TipSystemManager.ShowTip("Accelerate", 1f);
        }

        ShowHud();
    }

    private void StartFreeFlight() {
        _landing = false;

        _hudScreen.SetTargetTimeVisible(false);
        _hudScreen.SetTargetDistanceVisible(false);
        _hudScreen.SetTargetFocusState(false);
        _hudScreen.SetMissionProgressVisible(false);
        _hudScreen.SetLandingGearButtonActive(!App.User.SelectedAirplane.FixedLandingGear);

        // Queues three radio messages. The third uses a glider-specific code for gliders and a 60
        // s duration with extra Init flags.
        RadioMsg message03 = ScriptableObject.CreateInstance<RadioMsg>();
        message03.Init("FreeFlightRadioMessage1_1", 10f);
        _radio.EnqueueMsg(message03);

        RadioMsg message04 = ScriptableObject.CreateInstance<RadioMsg>();
        message04.Init("FreeFlightRadioMessage1_2", 10f);
        _radio.EnqueueMsg(message04);

        RadioMsg message05 = ScriptableObject.CreateInstance<RadioMsg>();
        string messageCode = "FreeFlightRadioMessage1_3";
        if (App.User.SelectedAirplane.IsGlider) {
            messageCode = "FreeFlightRadioMessage1_4";
        }
        message05.Init(messageCode, 60f, false, true);
        _radio.EnqueueMsg(message05);

        UpdateRadar();
        ShowHud();

        if (App.User.SelectedAirplane.IsGlider) {
            PushUpAirTrigger[] triggers = FindObjectsOfType<PushUpAirTrigger>();
            foreach (PushUpAirTrigger glideTrigger in triggers) {
                glideTrigger.EventEnterAirCurrent += EnterAirCurrent;
                glideTrigger.EventExitAirCurrent += ExitAirCurrent;
            }

            _hudScreen.SetThrottleState(false);
        }

        // The tip key becomes "FreeFlightGlider" for gliders.
        string tip = "FreeFlight";
        if (App.User.SelectedAirplane.IsGlider) {
            tip += "Glider";
        }

        TipSystemManager.ShowTip(tip, 0f);
        TipSystemManager.Hide(tip, 5f);
        TipSystemManager.ShowTip("FreeFlightLeaveTip", 30f);
        TipSystemManager.Hide("FreeFlightLeaveTip", 35f);

        _hudScreen.SetupPowerup(App.User.SelectedAirplane.PowerupData);
    }

    private void SpawnAirplane(Transform spawnPoint) {
        // If the selected airplane's bundle is not ready, it is requested and the player is sent
        // back to mode select. _airplane stays null, and both overview coroutines check for that
        // and stop.
        if (!App.User.SelectedAirplane.IsReady) {
            App.User.SelectedAirplane.Request();
            Debug.LogWarning("[Bundles] Selected plane is not ready. Returning to Region selection.");
            App.GotoModeSelect(App.User.Regions.Selected);
            return;
        }

        _airplane = _airplaneSpawner.SpawnAirplane(App.User.SelectedAirplane, spawnPoint);
        // Each plane has its state and drop-zone events routed here, its engines started and
        // arcade controls assigned.
        _airplane.EventStateChanged += AiplaneStateChanged;
        _airplane.EventEnterDropZone += AiplaneEnterDropZone;
        _airplane.EventExitDropZone += AiplaneExitDropZone;
        _airplane.EventObjectDropped += AiplaneObjectDropped;
        _airplane.StartEngines();
        SetControlArcade();

        // On level 0 before the Accelerate tip is done, every control surface is locked.
        // OnTutorial2Trigger re-enables the elevator and OnTutorial3Trigger the rest.
        if (!TipSystemManager.IsTipDone("Accelerate") && _currentLevelNumber == 0) {
            _airplane.SteerEnabled = false;
            _airplane.AileronEnabled = false;
            _airplane.RudderEnabled = false;
            _airplane.ElevatorEnabled = false;
        }
    }

    /// <summary>
    /// Raised by the navigator when the surrounding set changes. It only rebuilds the queues;
    /// Update drains them.
    /// </summary>
    private void OnRegionsChanged() {
        UpdateDiff();
    }

    /// <summary>
    /// Destroys pooled instances from _regionsDiffOut, at most _InOutAmountPerFrame per call,
    /// resuming from the saved region and element cursors. Any budget left over moves on to the
    /// next region.
    /// </summary>
    private void ProcessOut() {
        int counter = 0;
        while (_currentOutRegionIndex < _regionsDiffOut.Count) {
            SpaceSubdivisionData.SubdivisionRegion region = _regionsDiffOut[_currentOutRegionIndex];
            // n is the end index for this batch. Example: budget 10, cursor 0, a 25-element region
            // and counter 0 gives n = 10. Each empty slot adds one to n, so empty slots cost no
            // budget.
            int n = Mathf.Clamp(_currentOutElementIndex + _InOutAmountPerFrame - counter, 0, region.Elements.Count);
            while (_currentOutElementIndex < n) {
                SpaceSubdivisionData.SubdivisionElement element = region.Elements[_currentOutElementIndex];
                if (element.Instance != null) {
                    Framework.SceneGameObjectPool.Pool.Destroy(element.Instance);
                    element.Instance = null;
                    counter++;
                } else {
                    n = Mathf.Clamp(n + 1, 0, region.Elements.Count);
                }

                _currentOutElementIndex++;
            }

            // A finished region moves the cursor to the next queued region.
            if (_currentOutElementIndex == region.Elements.Count) {
                _currentOutElementIndex = 0;
                _currentOutRegionIndex++;
            }

            // Each batch stops exactly at the budget, so counter can reach but never pass it.
            // Hitting it ends this frame's work.
            if (counter == _InOutAmountPerFrame) {
                break;
            }
        }
    }

    /// <summary>
    /// Mirror of ProcessOut. It instantiates missing elements of _regionsDiffIn from the pool at
    /// their stored position and rotation. Elements that already have an Instance are skipped
    /// without using budget.
    /// </summary>
    private void ProcessIn() {
        int counter = 0;
        while (_currentInRegionIndex < _regionsDiffIn.Count) {
            SpaceSubdivisionData.SubdivisionRegion region = _regionsDiffIn[_currentInRegionIndex];
            int n = Mathf.Clamp(_currentInElementIndex + _InOutAmountPerFrame - counter, 0, region.Elements.Count);
            while (_currentInElementIndex < n) {
                SpaceSubdivisionData.SubdivisionElement element = region.Elements[_currentInElementIndex];
                if (element.Instance != null) {
                    n = Mathf.Clamp(n + 1, 0, region.Elements.Count);
                } else {
                    element.Instance = (Framework.SceneGameObjectPool.Pool.Instantiate(element.Object, element.Position, element.Rotation) as GameObject);
                    counter++;
                }

                _currentInElementIndex++;
            }

            if (_currentInElementIndex == region.Elements.Count) {
                _currentInElementIndex = 0;
                _currentInRegionIndex++;
            }

            if (counter == _InOutAmountPerFrame) {
                break;
            }
        }
    }

    /// <summary>
    /// Rebuilds the streaming queues after a region change. Example: the last set {A, B} and the
    /// new set {B, C} queue B and C for loading and A for unloading.
    /// </summary>
    private void UpdateDiff() {
        // The out queue is reset only when fully drained. Otherwise the new outgoing regions are
        // appended and the cursors keep their place.
        if (_currentOutRegionIndex == _regionsDiffOut.Count) {
            _regionsDiffOut.Clear();
            _currentOutElementIndex = 0;
            _currentOutRegionIndex = 0;
        }

        // The in queue always restarts from the full current set. Regions that stayed in range are
        // revisited, but ProcessIn skips their existing instances.
        _regionsDiffIn.Clear();
        _currentInElementIndex = 0;
        _currentInRegionIndex = 0;

        if (_surroundingRegions != null) {
            foreach (SpaceSubdivisionData.SubdivisionRegion region in _surroundingRegions) {
                _regionsDiffIn.Add(region);
            }
        }

        if (_lastSurroundingRegions != null) {
            foreach (SpaceSubdivisionData.SubdivisionRegion region in _lastSurroundingRegions) {
                if (_surroundingRegions == null || !_surroundingRegions.Contains(region)) {
                    _regionsDiffOut.Add(region);
                }
            }
        }

        // Stores the current set as the baseline for the next comparison.
        _lastSurroundingRegions.Clear();
        if (_surroundingRegions != null) {
            _lastSurroundingRegions.AddRange(_surroundingRegions);
        }
    }

    /// <summary>
    /// Shows the overview camera and picks a random spot, or the saved spot when returning from a
    /// save. It then spawns and prepares the plane, waits 2.5 s and fades out on a normal start,
    /// switches to the HUD and aircraft camera, and fades in.
    /// </summary>
    private IEnumerator FreeFlightOverview() {
        Camera.main.transform.position = _freeFlightController.OverviewCameraPosition.position;
        Camera.main.transform.rotation = _freeFlightController.OverviewCameraPosition.rotation;

        MissionSpot missionSpot;
        if (!_returningFromSave) {
            _homeScreen.Show();
            _homeScreen.SetLocationDescription((App.User.Regions.SelectedLevel as MissionData).Location);
            missionSpot = _freeFlightController.RandomMissionSpot;
        } else {
            missionSpot = _freeFlightController.GetMissionSpot(App.SavedObjectives[0]._from);
        }

        SpawnAirplane(missionSpot.AirplaneSpawnPoint);
        if (_airplane == null) {
            yield break;
        }

        // Adapt amphibius plane to starting point
        if (missionSpot.SpotType == MissionSpot.SpotPlaceType.Water && App.User.SelectedAirplane.IsAmphibius) {
            _hudScreen.ToggleLandingGear();
        }

        // Adapt water plane to starting point
        if (App.User.SelectedAirplane.IsWater) {
            _hudScreen.SetBreaksGroupState(false);
        }

        // A glider is set to the stored start snapshot with full throttle applied to both
        // controller and HUD, and its gear toggled unless it is fixed.
        if (App.User.SelectedAirplane.IsGlider) {
            _airplane.RestoreSnapshot(_freeFlightController.AirplaneStart.AirplaneSnapshot);
            ThrottleChanged(1f);
            _hudScreen.SetThrottle(1f);

            if (!App.User.SelectedAirplane.FixedLandingGear) {
                _hudScreen.ToggleLandingGear();
            }
        }

        _mapBounds.SetTarget(_airplane.transform);
        _freeFlightController.Init(_airplane);
        _checkpointController.Init(_airplane);
        // Clears any mission left on the start spot.
        missionSpot.ClearMission();

        if (!_returningFromSave) {
            yield return new WaitForSeconds(2.5f);
            yield return App.ScreenOverlay.FadeToBlack();
        }

        _homeScreen.Hide();
        StartFreeFlight();
        _airplane.Aircraft.ChangeCamera();
        _airplane.Aircraft.AircraftCamera.Reset();

        if (_rain != null) {
            _rain.InitAirplaneRain(_airplane);
        }

        yield return App.ScreenOverlay.FadeFromBlack();
    }

    /// <summary>
    /// Mission version of the overview: camera, home screen, spawn, optional start snapshot, a 2.5
    /// s wait and fade-out, then StartMission and fade-in.
    /// </summary>
    private IEnumerator MissionOverview() {
        Camera.main.transform.position = _missionController.OverviewCameraPosition.position;
        Camera.main.transform.rotation = _missionController.OverviewCameraPosition.rotation;

        _homeScreen.Show();
        _homeScreen.SetLocationDescription((App.User.Regions.SelectedLevel as MissionData).Location);
        SpawnAirplane(_missionController.AirplaneSpawnPoint);
        if (_airplane == null) {
            yield break;
        }
        // The mission controller is initialised with the plane straight after spawning, before any
        // start snapshot is applied.
        _missionController.Init(_airplane);

        // Adapt water plane to starting point
        if (App.User.SelectedAirplane.IsWater) {
            _hudScreen.SetBreaksGroupState(false);
        }

        // With an AirplaneStart, the plane begins from its snapshot at full throttle, and the gear
        // is toggled unless it is fixed.
        if (_missionController.AirplaneStart != null) {
            _airplane.RestoreSnapshot(_missionController.AirplaneStart.AirplaneSnapshot);
            ThrottleChanged(1f);
            _hudScreen.SetThrottle(1f);

            if (!App.User.SelectedAirplane.FixedLandingGear) {
                _hudScreen.ToggleLandingGear();
            }
        }

        _mapBounds.SetTarget(_airplane.transform);
        _checkpointController.Init(_airplane);

        // The strong wind loop plays for missions flagged LoudWindSound. FailLogic stops it.
        if (_missionController != null && _airplane != null && _missionController.LoudWindSound) {
            _strongWindAudio.Play();
        }

        yield return new WaitForSeconds(2.5f);
        yield return App.ScreenOverlay.FadeToBlack();

        _homeScreen.Hide();
        StartMission();
        _airplane.Aircraft.ChangeCamera();
        _airplane.Aircraft.AircraftCamera.Reset();

        if (_rain != null) {
            _rain.InitAirplaneRain(_airplane);
        }

        yield return App.ScreenOverlay.FadeFromBlack();
    }

    /// <summary>
    /// Without a cutscene camera, this pauses and shows the result screen at once. Otherwise the
    /// plane moves from the cutscene start to the end position over 2.5 s under a fixed camera with
    /// the HUD hidden, then the game pauses and shows the result.
    /// </summary>
    private IEnumerator EndMissionCutscene(bool star1, bool star2, bool star3, int reward, int videoReward, int previousXP, int xpReward) {
        if (_missionController.EndCutseneCameraPosition == null) {
            PauseLogic();
            _missionCompleteScreen.Show(star1, star2, star3, reward, videoReward, previousXP, xpReward);
        } else {
            _airplane.StartCutseneState(_missionController.EndCutseneStartPosition, _missionController.EndCutseneEndPosition, 2.5f);
            _airplane.Aircraft.DisableAllCameras();

            Camera.main.transform.position = _missionController.EndCutseneCameraPosition.position;
            Camera.main.transform.rotation = _missionController.EndCutseneCameraPosition.rotation;

            _hudScreen.Hide();

            if (_rain != null) {
                _rain.InitCameraRain();
            }

            yield return new WaitForSeconds(2.5f);

            PauseLogic();
            _missionCompleteScreen.Show(star1, star2, star3, reward, videoReward, previousXP, xpReward);
        }
    }

    private void SetControlArcade() {
        // The spawner swaps the plane's controller type. Every input handler uses
        // _airPlaneController, so one of these must run before input arrives; SpawnAirplane calls
        // the arcade one.
        _airPlaneController = _airplaneSpawner.SetControlType<ArcadeAirplaneController>(_airplane);
        _hudScreen.ShowRudder(false);
    }

    private void SetControlSimulation() {
        _airPlaneController = _airplaneSpawner.SetControlType<SimulationAirplaneController>(_airplane);
        _hudScreen.ShowRudder(false);
    }

    private void SetControlKeyboard() {
        // Only keyboard control shows the rudder control on the HUD.
        _airPlaneController = _airplaneSpawner.SetControlType<KeyboardAirplaneController>(_airplane);
        _hudScreen.ShowRudder(true);
    }

    private void ThrottleChanged(float value) {
        _airPlaneController.SetThrottle(value);

        // Throttling while landed with brakes on toggles the brakes off through the HUD.
        if (_airplane.GetCurrentState() == Airplane.State.Landed && _airplane.BrakesEnabled) {
            _hudScreen.ToggleBrakes();
        }

        // Tutorial
        _tutorial1EndTrigger.CheckCondition(value > 0.8f);
        _tutorial7StartTrigger.CheckCondition(_tutorial5StartTrigger.Activated && value < 0.2f);
    }

    private void RudderChanged(float value) {
        _airPlaneController.SetRudder(value);
    }

    private void ToggleEngines(bool enabled) {
        if (enabled) {
            _airPlaneController.StartEngines();
        } else {
            _airPlaneController.StopEngines();
        }
    }

    /// <summary>
    /// During a landing, the brake alert shows exactly while the brakes are released.
    /// </summary>
    private void ToggleBrakes(bool enabled) {
        if (enabled) {
            _airPlaneController.ActivateWheelsBrake();

            if (_landing) {
                _hudScreen.SetBreakAlertState(false);
            }
        } else {
            _airPlaneController.ReleaseWheelsBrake();

            if (_landing) {
                _hudScreen.SetBreakAlertState(true);
            }
        }
    }

    private void TogglePowerUp() {
        _airPlaneController.TogglePowerUp();
    }

    private void ToggleLandingGear(bool enabled) {
        if (enabled) {
            _airPlaneController.OpenLandingGear();
        } else {
            _airPlaneController.CloseLandingGear();
        }
    }

    private void Calibrate() {
        _airPlaneController.Calibrate();
    }

    private void OutOfBounds() {
        // Ignored after a crash. Every exit restarts the full _outOfBoundsTime countdown.
        if (_airplane.GetCurrentState() != Airplane.State.Crashed) {
            _remaning = _outOfBoundsTime;
            _outOfBounds = true;
            _warningOutOfBounds.Show();
        }
    }

    private void BackToBounds() {
        // Also called from ShowMissionFail to clear any pending out-of-bounds countdown.
        _outOfBounds = false;
        _warningOutOfBounds.Hide();
    }

    private void AiplaneStateChanged(Airplane aiplane, Airplane.State previous, Airplane.State current) {
        // Turbulence stops in any state but Flying. Crosswind also continues through Landing.
        if (current != Airplane.State.Flying) {
            _turbulence = false;
        }

        if (_crosswind) {
            if (current != Airplane.State.Flying && current != Airplane.State.Landing) {
                _crosswind = false;
            }
        }

        // A crash freezes play, hides the HUD, and calls ShowMissionFailCrash by name after 2 s.
        if (current == Airplane.State.Crashed) {
            PauseLogic();
            _hudScreen.Hide();
            Invoke("ShowMissionFailCrash", 2f);
        } else if (current == Airplane.State.LandingReduceSpeed) {
            _hudScreen.SetThrottle(0f);
            ThrottleChanged(0f);
        }
    }

    private void AiplaneEnterDropZone() {
        _hudScreen.SetDropButtonActive(true);
    }

    private void AiplaneExitDropZone() {
        _hudScreen.SetDropButtonActive(false);
    }

    public void AiplaneObjectDropped(DropObject dropObject) {
        _hudScreen.SetDropButtonActive(false);
    }

    /// <summary>
    /// A region with a required level unlocks once that level is completed. Any other region
    /// unlocks when the total star count reaches its StarsNeeded. _regionJustUnlocked makes
    /// MissionContinue go to Regions.Top.
    /// </summary>
    private void CheckRegionUnlocked() {
        int stars = App.User.TotalStars();
        foreach (RegionData region in App.User.Regions) {
            if (region.LevelRequiredToUnlock != null) {
                if (!region.IsUnlocked && region.LevelRequiredToUnlock.IsCompleted) {
                    region.Unlock();
                    _regionJustUnlocked = true;
                }
            } else if (stars >= region.StarsNeeded && !region.IsUnlocked) {
                region.Unlock();
                _regionJustUnlocked = true;
            }
        }
    }

    /// <summary>
    /// Returns FixedReward plus the reward for each star earned now that was not completed before.
    /// Example: fixed 50, new stars 0 and 1 worth 20 and 30 returns 100. Only FixedReward is added
    /// to SoftCurrency here.
    /// </summary>
    private int ApplyReward(bool star1, bool star2, bool star3) {
        MissionData currentLevel = App.User.Regions.SelectedLevel as MissionData;
        int reward = currentLevel.FixedReward;

        if (star1 && !currentLevel.Star1IsCompleted) {
            reward += currentLevel.RewardForStar(0);
        }

        if (star2 && !currentLevel.Star2IsCompleted) {
            reward += currentLevel.RewardForStar(1);
        }

        if (star3 && !currentLevel.Star3IsCompleted) {
            reward += currentLevel.RewardForStar(2);
        }

        App.User.SoftCurrency += currentLevel.FixedReward;
        // Win is called after the Star*IsCompleted checks, so those checks see the state from
        // before this run.
        App.User.Regions.SelectedLevel.Win(star1, star2, star3);

        return reward;
    }

    /// <summary>
    /// Always grants FixedXpReward, plus XpReward while the level's xpAwarded is false. The XP is
    /// added to the user here and also returned.
    /// </summary>
    private int ApplyXpReward() {
        MissionData currentLevel = App.User.Regions.SelectedLevel as MissionData;
        int reward = currentLevel.FixedXpReward;
        if (!currentLevel.xpAwarded) {
            reward += currentLevel.XpReward;
        }

        App.User.XP += reward;

        return reward;
    }

    private void OnRadioMessage(RadioMsg msg) {
        // Shows each radio message as the HUD objective text and plays the radio sound.
        _hudScreen.SetCurrentObjectiveDescription(msg.Message, msg.RadarAlert);
        Framework.AudioSourceExtensions.PlayOneShot(this.audio, _radioAudio);
    }

    private void ObjectiveStarted(MissionObjective started) {
        _currentObjective = started;

        // Queues the objective's own radio messages. If it has none, its Description is sent as a
        // 4 s message instead.
        foreach (RadioMsg message in started.RadioMessages) {
            _radio.EnqueueMsg(message);
        }

        if (started.RadioMessages.Count == 0) {
            RadioMsg message02 = ScriptableObject.CreateInstance<RadioMsg>();
            message02.Init(started.Description, 4f);
            _radio.EnqueueMsg(message02);
        }

        _hudScreen.SetTargetDistanceVisible(false);
        // Follow-target objectives show a distance readout instead of a timer. Their tracker
        // checks the plane's distance to the target against the min, max and tolerance values each
        // frame.
        if (started.IsTimedObjective && started as FollowTargetMissionObjective == null) {
            _hudScreen.SetTargetTimeVisible(true);
            _hudScreen.SetTargetTime(started.RemaningTime);
        }

        if (started as FollowTargetMissionObjective != null) {
            FollowTargetMissionObjective target = started as FollowTargetMissionObjective;
            _airplaneTracker = new FollowAirplaneTracker(_airplane.transform, target.Target, target.MinDistance, target.MaxDistance, target.ToleranceNear, target.ToleranceFar);

            _hudScreen.SetTargetDistanceVisible(true);
            _hudScreen.SetTargetFocusState(true);
            UpdateDistanceTotarget();
        }

        // The progress bar is shown only for progress objectives.
        _hudScreen.SetMissionProgressVisible(started.IsProgressMission);
        if (started.IsProgressMission) {
            _hudScreen.SetMissionProgress(_currentObjective.GetProgress());
        }
    }

    private void ObjectiveCompleted(MissionObjective completed, MissionObjective next) {
        // Clearing the tracker stops the distance check in UpdateDistanceTotarget.
        _currentObjective = null;
        _airplaneTracker = null;

        _hudScreen.SetTargetDistanceVisible(false);
        _hudScreen.SetTargetFocusState(false);

        // The engine-fail label reflects the objective just completed.
        if (completed.IsEngineFail) {
            _hudScreen.SetEngineFailLabelState(true);
        } else {
            _hudScreen.SetEngineFailLabelState(false);
        }

        // After an objective, the timer falls back to the mission-level timer.
        _hudScreen.SetTargetTimeVisible(_missionController.IsTimedMission);
        Analytics.ObjectiveCompleted(App.LastPlayedLevel.Level, completed.Number);
    }

    private void EnterAirCurrent() {
        _hudScreen.SetGliderWindState(true);
    }

    private void ExitAirCurrent() {
        _hudScreen.SetGliderWindState(false);
    }

    private void ObjectiveTimeOut(MissionObjective objective) {
        // Both timeouts lead to the same out-of-time failure.
        _currentObjective = null;
        ShowMissionFailOutOfTime();
    }

    private void MissionTimeOut() {
        ShowMissionFailOutOfTime();
    }

    private void MissionSpotsLoaded(List<MissionSpot> spots) {
        _spots = spots;
        // Every spot reports landings and departures here.
        foreach (MissionSpot spot in spots) {
            spot.LandedSpotEvent += OnLandedSpot;
            spot.LeaveSpotEvent += OnLeaveSpot;
        }
    }

    private void FreeflightObjectiveCompleted(FreeFlightObjective objective) {
        // Credits the objective reward. XP is granted with LevelUp subscribed only around the XP
        // change, so only a level-up caused here opens the popup.
        App.User.SoftCurrency += objective.GetReward();
        int xpGained = App.User.Regions.Selected.FreeFlight.MissionXpReward;
        if (xpGained > 0) {
            App.User.EventLevelUP += LevelUp;
            App.User.XP += xpGained;
            App.User.EventLevelUP -= LevelUp;
        }

        // Saves after crediting, then may alert that a special plane is now affordable.
        App.SaveGame();
        _hudScreen.ShowMissionCompleted(objective.GetReward(), xpGained);
        Analytics.CurrencyVariation("FreeflightMissionReward", null, objective.GetReward());
        CheckEnoughtCoins();

        // Re-enables every radar marker that FreeflightObjectiveStarted had hidden.
        foreach (VisibleOnRadar visible in _visibleOnRadar) {
            visible.enabled = true;
        }

        _hudScreen.ClearRadarObjectives();

        if (objective.IsProgressMission) {
            _hudScreen.SetPassengerCounterState(false);
        }

        // Replaces any queued radio with a completion message and a 30 s follow-up.
        _radio.Clear();
        RadioMsg message1 = ScriptableObject.CreateInstance<RadioMsg>();
        message1.Init("FreeFlightRadioMessage1_5", 10f);
        _radio.EnqueueMsg(message1);

        RadioMsg message2 = ScriptableObject.CreateInstance<RadioMsg>();
        message2.Init("FreeFlightRadioMessage1_3", 30f, false, true);
        _radio.EnqueueMsg(message2);

        Analytics.CompleteMissionFreeFlight(objective, 0f);
    }

    private void FreeflightObjectiveStarted(FreeFlightObjective objective) {
        // Disable other markers off radar
        foreach (VisibleOnRadar visible in _visibleOnRadar) {
            // Only the objective's own spot keeps its radar marker.
            visible.enabled = visible.gameObject == objective.MissionSpot.gameObject;
        }

        _hudScreen.AddFreeFlightObjective(objective);
        _radio.Clear();

        foreach (RadioMsg message in objective.RadioMessages()) {
            _radio.EnqueueMsg(message);
        }
    }

    private void FreeflightObjectiveTimeOut(FreeFlightObjective objective) {
        foreach (VisibleOnRadar visible in _visibleOnRadar) {
            visible.enabled = true;
        }

        _hudScreen.ClearRadarObjectives();

        if (objective.IsProgressMission) {
            _hudScreen.SetPassengerCounterState(false);
        }
    }

    private void FreeflightObjectiveProgress(int partial, int total) {
        _hudScreen.UpdatePassengerCounter(partial, total);

        int maximumCapacity = App.User.SelectedAirplane.PassengersCapacity;

        // While the counts differ, the passenger flow shows the airplane's full capacity.
        if (partial != total) {
            _hudScreen.ShowPassengerFlux(maximumCapacity, false);
        }
    }

    private void FreeflightObjectiveProgressPrepare(int partial) {
        _hudScreen.ShowPassengerFlux(partial, true);
    }

    public void OnLandedSpotRandom() {
        // The upper bound of Random.Range for integers is exclusive, so every index from 0 to
        // Count minus 1 can be picked.
        OnLandedSpot(_spots[UnityEngine.Random.Range(0, _spots.Count)]);
    }

    private void OnLandedSpot(MissionSpot spot) {
        // Landing a glider offers the fly-again option.
        if (App.User.SelectedAirplane.IsGlider) {
            _hudScreen.GliderFlyAgainState(true);
        }

        // Landings are ignored while a free-flight objective is active. A coin spot pays the
        // flight-time reward and is cleared, then the spot's objectives are offered if there are
        // any.
        if (!_freeFlightController.IsObjectiveActive()) {
            if (spot.CurrentType == MissionSpot.MissionType.Coin) {
                int nCoins = _freeFlightController.GetRewardFlightTime();
                App.User.SoftCurrency += nCoins;
                _hudScreen.GainedCash(nCoins);
                CheckEnoughtCoins();
                spot.ClearMission();
                Analytics.CurrencyVariation("FreeflightMissionReward", null, nCoins);
            }

            List<FreeFlightObjective> objectives = spot.GetObjectives();
            if (objectives.Count > 0) {
                _freeFlightMissionScreen.ShowWindow(true);
                _freeFlightMissionScreen.SetUpList(objectives);
            }
        }

        Analytics.AirportLandFreeFlight(spot);
    }

    private void StartFreeFlightMission(FreeFlightObjective objective) {
        _freeFlightMissionScreen.HideWindow();
        _freeFlightController.StartObjective(objective);

        // Progress objectives show the passenger counter, starting from the objective's current
        // counts.
        if (objective.IsProgressMission) {
            _hudScreen.SetPassengerCounterState(true);
            _hudScreen.UpdatePassengerCounter(objective.ProgressPartial, objective.ProgressTotal);
        }

        Analytics.StarMissionFreeFlight(objective);
    }

    private void OnLeaveSpot(MissionSpot spot) {
        _freeFlightMissionScreen.HideWindow();
    }

    private void StarCollected(CollectableStar star) {
        // Counts stars collected in this level and plays the star sound.
        _collectedStars++;

        Framework.AudioSourceExtensions.PlayOneShot(this.audio, _collectStarAudio);
        _hudScreen.ShowCollectStar();
    }

    private void FailLogic() {
        // Common failure steps: a fullscreen ad, stopping the wind loop, freezing play and hiding
        // the HUD. The SlowDown and WheelBrake tips are hidden and reset so they can show again on
        // a retry.
        AdVedioCallBack.Instance.ShowDelayFullScreen("15");

        Debug.Log("+++ LevelController.FailLogic() : Void");

        if (_missionController != null && _airplane != null && _missionController.LoudWindSound) {
            _strongWindAudio.Stop();
        }

        PauseLogic();
        _hudScreen.Hide();
        TipSystemManager.Hide("SlowDown", 0f);
        TipSystemManager.Reset("SlowDown");
        TipSystemManager.Hide("WheelBrake", 0f);
        TipSystemManager.Reset("WheelBrake");
    }

    private void ShowMissionFailCrash() {
        FailLogic();
        ShowMissionFail(Localization.Get("MissionFailCauseCrash"));
    }

    private void ShowMissionFailOutOfTime() {
        FailLogic();
        ShowMissionFail(Localization.Get("MissionFailCauseOutOfTime"));
    }

    private void ShowMissionFailDistance() {
        FailLogic();
        ShowMissionFail(Localization.Get("MissionFailCheckDistance"));
    }

    public void ShowMissionFailAngle() {
        FailLogic();
        ShowMissionFail(Localization.Get("MissionFailCheckAngle"));
    }

    private void ShowMissionFailOutOfBounds() {
        FailLogic();
        // Out-of-bounds and over-altitude failures pass canRetry false, so no checkpoint retry is
        // offered.
        ShowMissionFail(Localization.Get("MissionFailOutOfBounds"), false);
    }

    private void ShowMissionFailMaxAltitude() {
        FailLogic();
        ShowMissionFail(Localization.Get("MissionFailMaxAltitude"), false);
    }

    private void MissionFail(int position) {
        Debug.Log("+++ LevelController.MissionFail(Int32) : Void");
        FailLogic();

        // Positions 1 to 3 get their own suffix, and any other position uses the fourth suffix.
        // Example: position 5 becomes "5" plus that suffix.
        string positionAbreviation = position.ToString();
        if (position == 1) {
            positionAbreviation += Localization.Get("HudRaceAbreviationFirst");
        } else if (position == 2) {
            positionAbreviation += Localization.Get("HudRaceAbreviationSecond");
        } else if (position == 3) {
            positionAbreviation += Localization.Get("HudRaceAbreviationThird");
        } else {
            positionAbreviation += Localization.Get("HudRaceAbreviationForth");
        }

        ShowMissionFail(string.Format(Localization.Get("MissionFailRacePlace"), positionAbreviation));
    }

    private void MissionFailWing() {
        FailLogic();
        ShowMissionFail(Localization.Get("MissionFailWingWalkerFell"));
    }

    private void ShowMissionFail(string cause, bool canRetry = true) {
        // A retry is offered only when a checkpoint exists and the cause allows it. BackToBounds
        // clears the out-of-bounds state so it does not fail again behind the screen.
        _missionFailScreen.Show(_retryMissionPrice, _checkpointController.HasCheckpoint() && canRetry, cause);
        BackToBounds();
        Analytics.FailLevel(App.LastPlayedLevel.Level);

        if (_freeFlightController != null) {
            Analytics.CrashedFreeFlight();
        }
    }

    private void ChangedRacePosition(int position) {
        _hudScreen.ChangePosition(position);
    }

    private void ShowHud() {
        _homeScreen.Hide();
        _hudScreen.Show();
    }

    private void ShowHome() {
        _homeScreen.Show();
        _hudScreen.Hide();
    }

    private void ExitMission() {
        // Saves the game before returning to mode select.
        if (_freeFlightController != null) {
            Analytics.ExitFreeFlight();
        }

        App.SaveGame();

        App.GotoModeSelect(App.User.Regions.Selected);
    }

    private void MissionContinue() {
        // After a region unlock, mode select opens at Regions.Top instead of the current region.
        if (_regionJustUnlocked) {
            App.GotoModeSelect(App.User.Regions.Top);
        } else {
            App.GotoModeSelect(App.User.Regions.Selected);
        }
    }

    private void RestartMission() {
        App.PlayLevel(App.LastPlayedLevel.Level);
    }

    private void RetryMission() {
        // Undoes FailLogic's freeze, then restores the last checkpoint: a mission uses index 0 and
        // free flight uses AutoRestore. Throttle is set back to full.
        _usedRetrys++;
        _landing = false;

        GameTime.Resume();
        _airPlaneController.Calibrate();
        _airPlaneController.Resume();

        foreach (FollowTrackAI moving in _movingObjects) {
            moving.Resume();
        }

        _missionFailScreen.Hide();
        _hudScreen.Show();

        CheckpointTrigger checkpoint = null;
        if (_freeFlightController == null) {
            checkpoint = _checkpointController.RestoreLastCheckPoint(0);
        } else {
            checkpoint = _checkpointController.AutoRestore();
        }

        _hudScreen.SetThrottle(1.0f);
        // Writes back the remaining time saved at the last checkpoint, for the mission timer if it
        // is timed, otherwise for a timed objective.
        if (_missionController != null && _missionController.IsTimedMission) {
            _missionController.RemaningTime = _currentMissionSavedRemaningTime;
        } else if (_currentObjective != null && _currentObjective.IsTimedObjective) {
            _currentObjective.RemaningTime = _currentMissionSavedRemaningTime;
        }

        if (checkpoint != null) {
            Analytics.RetryLevel(App.LastPlayedLevel.Level, checkpoint);
        }

        if (_freeFlightController != null) {
            Analytics.RespawnAirplaneFreeFlight(_freeFlightController.GetObjective());
        }

        // Resets the landing tutorial triggers so their tips can fire again on the next approach.
        _tutorial5StartTrigger.Reset();
        _tutorial7StartTrigger.Reset();
        _tutorial6StartTrigger.Reset();
    }

    private IEnumerator RetryMissionFade() {
        // Fades out, runs the retry and fades back in before showing the try-again message.
        yield return App.ScreenOverlay.FadeToBlack();

        RetryMission();

        yield return App.ScreenOverlay.FadeFromBlack();

        _hudScreen.ShowTryAgain();
    }

    private void OnEnterCheckpoint() {
        _hudScreen.ShowCheckPoint();

        // Saves the same timer that RetryMission restores, with the mission timer taking priority
        // over the objective's.
        if (_missionController != null && _missionController.IsTimedMission) {
            _currentMissionSavedRemaningTime = _missionController.RemaningTime;
        } else if (_currentObjective != null && _currentObjective.IsTimedObjective) {
            _currentMissionSavedRemaningTime = _currentObjective.RemaningTime;
        }

        Framework.AudioSourceExtensions.PlayOneShot(this.audio, _checkpointAudio);
    }

    private void ToglePauseGame() {
        if (_paused) {
            Resume();
        } else {
            Pause();
        }
    }

    private void DropPressed() {
        // While an objective is active, it is cast to DropMissionObjective for its drop count and
        // interval. Otherwise one object is dropped with a 0.1 interval.
        if (_airplane != null) {
            if (_currentObjective != null) {
                DropMissionObjective dropObjective = (DropMissionObjective)_currentObjective;
                _airplane.DropObject(dropObjective.NumberOfObjects, dropObjective.DropsInterval);
            } else {
                _airplane.DropObject(1, 0.1f);
            }
        }
    }

    /// <summary>
    /// Freezes game time, the controller, the plane and every moving AI without touching any UI, so
    /// failures, popups and level-ups can reuse it. The implicit bool checks on the Unity objects
    /// skip a missing controller or plane.
    /// </summary>
    public void PauseLogic() {
        GameTime.Pause();

        if (_airPlaneController) {
            _airPlaneController.Pause();
        }

        if (_airplane) {
            _airplane.Pause();
        }

        foreach (FollowTrackAI moving in _movingObjects) {
            moving.Pause();
        }
    }

    /// <summary>
    /// Full pause: the pause screen, silence, free rotation, and the turbulence and crosswind loops
    /// stopped. Resume restarts those two loops; the altitude check keeps running.
    /// </summary>
    public void Pause() {
        Debug.Log("+++ LevelController.Pause()");
        _paused = true;
        PauseLogic();

        _pauseScreen.Show(_freeFlightController != null);
        _hudScreen.Hide();
        AudioListener.volume = 0f;

        App.EnableRotation();

        _turbulence = false;
        _crosswind = false;
    }

    /// <summary>
    /// Level-up pause: no pause screen, no rotation change, and the coroutine flags are left alone.
    /// </summary>
    public void LevelUpPause() {
        _paused = true;
        PauseLogic();
        _hudScreen.Hide();
        AudioListener.volume = 0f;
    }

    public void LevelUpResume() {
        _paused = false;
        ResumeLogic();
        _hudScreen.Show();
        AudioListener.volume = 1f;
    }

    /// <summary>
    /// Recalibrates the controller before resuming. Unlike PauseLogic it does not check for nulls,
    /// so a plane and controller must exist.
    /// </summary>
    public void ResumeLogic() {
        GameTime.Resume();

        _airPlaneController.Calibrate();
        _airPlaneController.Resume();
        _airplane.Resume();

        foreach (FollowTrackAI moving in _movingObjects) {
            moving.Resume();
        }
    }

    public void Resume() {
        // Undoes Pause step by step and restarts turbulence and crosswind if the mission has them.
        _paused = false;
        ResumeLogic();

        _pauseScreen.Hide();
        _hudScreen.Show();

        AudioListener.volume = 1f;
        App.LockRotation();

        SetupTurbulence();
        SetupCrosswind();
    }

    private void UpdateRadar() {
        if (_hudScreen != null) {
            // The radar uses the plane's x and z as ground-plane coordinates, plus its heading.
            _hudScreen.UpdateRadar(new Vector2(_airplane.Position.x, _airplane.Position.z), _airplane.Aircraft.GetHeadingDegrees());
        }
    }

    private void UpdateDistanceTotarget() {
        if (_airplaneTracker != null) {
            float distance = 0;
            FollowAirplaneTracker.State trackerState = _airplaneTracker.Calculate(out distance);

            // The distance is converted from meters to feet for display. The too-close and too-far
            // flags come from the tracker state.
            _hudScreen.SetTargetDistance(distance * Conversions.MetersToFeet, trackerState == FollowAirplaneTracker.State.TooClose, trackerState == FollowAirplaneTracker.State.TooFar);
            _hudScreen.UpdateTargetFocus(_airplaneTracker.GetTargetPosition());

            // On a Fail state the tracker is cleared first, so the failure is shown only once.
            if (trackerState == FollowAirplaneTracker.State.Fail) {
                _airplaneTracker = null;
                _hudScreen.SetTargetFocusState(false);
                ShowMissionFailDistance();
            }
        }
    }

    private void UpdateMissionProgress() {
        if (_currentObjective == null) {
            return;
        }

        // Progress is pushed every frame, but only for progress objectives.
        if (_currentObjective.IsProgressMission) {
            _hudScreen.SetMissionProgress(_currentObjective.GetProgress());
        }
    }

    private void OnTutorial1Trigger() {
        TipSystemManager.Hide("Accelerate", 0f);
    }

    private void OnTutorial2Trigger() {
        // Gives back pitch control, which SpawnAirplane locked on level 0.
        _airplane.ElevatorEnabled = true;
        TipSystemManager.ShowTip("TiltToPull", 0f);
    }

    private void OnTutorial3Trigger() {
        TipSystemManager.Hide("TiltToPull", 0f);
        TipSystemManager.ShowTip("TiltSideways", 1f);
        TipSystemManager.Hide("TiltSideways", 6f);

        // Gives back the remaining surfaces locked on level 0.
        _airplane.SteerEnabled = true;
        _airplane.AileronEnabled = true;
        _airplane.RudderEnabled = true;
    }

    private void OnTutorial4Trigger() {
        TipSystemManager.ShowTip("Objectives", 0f);
        TipSystemManager.Hide("Objectives", 7f);
    }

    private void OnTutorial5Trigger() {
        TipSystemManager.ShowTip("SlowDown", 0f);
    }

    private void OnTutorial6Trigger() {
        TipSystemManager.ShowTip("WheelBrake", 0f);
        TipSystemManager.Hide("WheelBrake", 8f);
    }

    private void OnTutorial7Trigger() {
        TipSystemManager.Hide("SlowDown", 0f);
    }

    private void OnTutorial8Trigger() {
        TipSystemManager.ShowTip("LandingGear", 0f);
        TipSystemManager.Hide("LandingGear", 8f);
    }

    private void OnTutorial9Trigger() {
        TipSystemManager.ShowTip("Checkpoints", 0f);
        TipSystemManager.Hide("Checkpoints", 8f);
    }

    private void OnTutorial10Trigger() {
        TipSystemManager.ShowTip("GameSpeed", 2f);
        TipSystemManager.Hide("GameSpeed", 8f);
    }

    private void OnAchievementTrigger() {
        // Fired from Update once airspeed passes 659 knots.
        App.Achievements.RegisterAchievement(Social.AchievementManager.AchievementType.SpeedOfSound, 100f);
    }

    /// <summary>
    /// Level 0 only, using distance to the first objective. Above 70 knots in Takeoff or
    /// GainAltitude unlocks pitch. More than 700 units away or above altitude 40 unlocks the rest.
    /// 1200 shows the checkpoints tip and 2700 the game speed tip.
    /// </summary>
    private void CheckTutorial1Conditions() {
        if (_currentLevelNumber == 0) {
            float distance = Vector3.Distance(_airplane.Position, _missionController.GetFirstObjective().transform.position);

            _tutorial2StartTrigger.CheckCondition((_airplane.GetCurrentState() == Airplane.State.Takeoff || _airplane.GetCurrentState() == Airplane.State.GainAltitude) && _airplane.Aircraft.GetAirspeedKnots() > 70f);

            _tutorial3StartTrigger.CheckCondition(distance > 700f || _airplane.GetRelativeAltitude() > 40f);

            _tutorial9StartTrigger.CheckCondition(distance > 1200f);

            _tutorial10StartTrigger.CheckCondition(distance > 2700f);
        }
    }

    /// <summary>
    /// Level 11 only, using distance to the last objective. Within 2000 units the slow-down tip
    /// shows, then the brake tip once the plane is landing, taxiing or taking off.
    /// </summary>
    private void CheckTutorial2Conditions() {
        if (_currentLevelNumber == 11) {
            float distance = Vector3.Distance(_airplane.Position, _missionController.GetLastObjective().transform.position);

            _tutorial5StartTrigger.CheckCondition(distance < 2000f);
            _tutorial6StartTrigger.CheckCondition(_tutorial5StartTrigger.Activated && (_airplane.GetCurrentState() == Airplane.State.Landing || _airplane.GetCurrentState() == Airplane.State.Taxing || _airplane.GetCurrentState() == Airplane.State.Takeoff));
        }
    }

    /// <summary>
    /// Level 3 only: more than 700 units from the first objective while Flying shows the landing
    /// gear tip.
    /// </summary>
    private void CheckTutorial3Conditions() {
        if (_currentLevelNumber == 3) {
            float distance = Vector3.Distance(_airplane.Position, _missionController.GetFirstObjective().transform.position);

            _tutorial8StartTrigger.CheckCondition(distance > 700f && _airplane.GetCurrentState() == Airplane.State.Flying);
        }
    }

    /// <summary>
    /// Level 1 only: more than 900 units from the first objective shows the objectives tip.
    /// </summary>
    private void CheckTutorial4Conditions() {
        if (_currentLevelNumber == 1) {
            float distance = Vector3.Distance(_airplane.Position, _missionController.GetFirstObjective().transform.position);

            _tutorial4StartTrigger.CheckCondition(distance > 900f);
        }
    }

    private void Update() {
        if (_paused) {
            return;
        }

        if (_airplane != null) {
            float speed = _airplane.Aircraft.GetAirspeedKnots();
            _hudScreen.SetHudInfo(speed, _airplane.GetRelativeAltitude(), _airplane.Aircraft.GetRateOfClimbFPM());

            // Achievement
            _achievementTrigger.CheckCondition(speed > 659);

            // Tutorial
            if (TipSystemManager.Enabled) {
                CheckTutorial1Conditions();
                CheckTutorial2Conditions();
                CheckTutorial3Conditions();
                CheckTutorial4Conditions();
            }

            UpdateRadar();

            // Streaming runs only when the terrain-detail quality setting is on. The navigator
            // refreshes the region list, then one budgeted batch is unloaded and one loaded.
            if (_navigator != null && App.Quality.TerrainDetail) {
                _navigator.UpdateSurroundingRegions(_airplane.Position, _mapDetailViewRegions, ref _surroundingRegions);
                ProcessOut();
                ProcessIn();
            }

            // Low and descending (altitude 10 to 250, slower than 80% of CruiseSpeedEnd, climb
            // rate below 0) alerts when the gear is up. High and slow (above 250, slower than 70%)
            // alerts when it is down. Example: CruiseSpeedEnd 100, altitude 300, 65 knots, gear
            // down gives the alert.
            if (_airplane.GetRelativeAltitude() > 10f && _airplane.GetRelativeAltitude() < 250f && speed < App.User.SelectedAirplane.CruiseSpeedEnd * 0.8f && _airplane.Aircraft.GetRateOfClimbFPM() < 0f) {
                if (!_airplane.LandingGearEnabled) {
                    _hudScreen.SetLandingGearAlertState(true);
                } else {
                    _hudScreen.SetLandingGearAlertState(false);
                }
            } else if (_airplane.GetRelativeAltitude() > 250f && speed < App.User.SelectedAirplane.CruiseSpeedEnd * 0.7f) {
                if (_airplane.LandingGearEnabled) {
                    _hudScreen.SetLandingGearAlertState(true);
                } else {
                    _hudScreen.SetLandingGearAlertState(false);
                }
            } else {
                _hudScreen.SetLandingGearAlertState(false);
            }

            // The brake alert is cleared every frame unless landing, and set once when Landing
            // begins with brakes off.
            if (!_landing) {
                _hudScreen.SetBreakAlertState(false);
            }

            if (_airplane.GetCurrentState() == Airplane.State.Landing && !_landing && !_airplane.BrakesEnabled) {
                _hudScreen.SetBreakAlertState(true);
                _landing = true;
            }

            if (_airplane.GetCurrentState() == Airplane.State.Flying) {
                _landing = false;
            }
        }

        if (_outOfBounds) {
            // Counted in GameTime.DeltaTime. The display rounds up, so 3.2 s left shows 4. Going
            // below zero fails the mission once.
            if ((_remaning -= GameTime.DeltaTime) < 0f) {
                _outOfBounds = false;
                ShowMissionFailOutOfBounds();
            } else {
                _warningOutOfBounds.SetCountDownValue(Mathf.CeilToInt(_remaning));
            }
        }

        if (_isOverMaxAltitude) {
            // On failure this also clears _altitudeCheck, so the AltitudeCheck coroutine ends.
            if ((_altitudeTimer -= GameTime.DeltaTime) < 0f) {
                _isOverMaxAltitude = false;
                _altitudeCheck = false;
                _warningMaxAltitude.Hide();
                ShowMissionFailMaxAltitude();
            } else {
                _warningMaxAltitude.SetCountDownValue(Mathf.CeilToInt(_altitudeTimer));
            }
        }

        // An active timed objective's clock takes priority over the mission clock.
        if (_currentObjective != null && _currentObjective.IsTimedObjective) {
            _hudScreen.SetTargetTime(_currentObjective.RemaningTime);
        } else if (_missionController != null && _missionController.IsTimedMission) {
            _hudScreen.SetTargetTime(_missionController.RemaningTime);
        }

        UpdateDistanceTotarget();
        UpdateMissionProgress();

        if (_missionController != null && _airplane != null && _missionController.IsWingWalking) {
            _hudScreen.UpdateWingAngle(_airplane.transform.eulerAngles.z);
        }
    }

    private void ToggleTimeScale() {
        // Cycles the global time scale between 1 and 2. OnDisable resets it to 1.
        if (_timeScale < 2) {
            _timeScale++;
        } else {
            _timeScale = 1;
        }

        Time.timeScale = _timeScale;
    }

    private void OnApplicationPause(bool paused) {
        // Pauses when the application resumes from the background, unless a fail or complete
        // screen is up.
        if (!paused && !_missionFailScreen.IsActive() && !_missionCompleteScreen.IsActive()) {
            Pause();
        }
    }

    private void BalloonCollected() {
        // The balloon reward is at least 100 coins, and XP is clamped to 0..10. Example:
        // BalloonReward 40 pays 100, and BalloonXpReward 25 grants 10.
        int balloonReward = Mathf.Max(100, App.User.Regions.Selected.FreeFlight.BalloonReward);
        _hudScreen.GainedCash(balloonReward);
        App.User.SoftCurrency += balloonReward;
        Analytics.CurrencyVariation("FreeflightBalloon", null, balloonReward);
        Framework.AudioSourceExtensions.PlayOneShot(this.audio, _collectBalloonAudio);
        CheckEnoughtCoins();

        int xpGained = Mathf.Clamp(App.User.Regions.Selected.FreeFlight.BalloonXpReward, 0, 10);
        if (xpGained > 0) {
            // LevelUp is subscribed only around this XP change, like FreeflightObjectiveCompleted.
            App.User.EventLevelUP += LevelUp;
            App.User.XP += xpGained;
            _hudScreen.GainedXp(xpGained);
            App.User.EventLevelUP -= LevelUp;
        }
    }

    private void LevelUp(int level) {
        // The popup's close event leads to LevelUpPopUpClose, which unsubscribes itself and
        // resumes through LevelUpResume.
        _levelUpPopup.EventPopUpClosed += LevelUpPopUpClose;
        _levelUpPopup.Show();

        LevelUpPause();
    }

    private void LevelUpPopUpClose() {
        _levelUpPopup.EventPopUpClosed -= LevelUpPopUpClose;
        LevelUpResume();
    }

    private void CheckEnoughtCoins() {
        // Looks at the planes of the level at index 3 of Regions.Top. It alerts when this level's
        // earnings have just crossed the coin price of a plane that is not owned and has no IapId.
        MissionData specialLevel = App.User.Regions.Top[3] as MissionData;
        int newCoinTotal = App.User.SoftCurrency;
        bool canShow = false;

        foreach (AirplaneData plane in specialLevel.MissionAirplanes) {
            // Example: a start of 900, a price of 1000 and a total of 1050 trigger the alert. The
            // baseline moves to 1050, so later checks need a new crossing.
            if (plane.StoreItem.IapId == null && !App.User.Inventory.Contains(plane) && _startSoftCurrency < plane.StoreItem.SoftCurrencyCost && newCoinTotal >= plane.StoreItem.SoftCurrencyCost) {
                _startSoftCurrency = newCoinTotal;
                canShow = true;
                break;
            }
        }

        if (canShow) {
            Invoke("AlertEnoughCoins", 2f);
        }
    }

    private void AlertEnoughCoins() {
        // Freezes play behind a No/Yes popup and subscribes to both buttons. Each handler removes
        // both subscriptions.
        PauseLogic();

        InfoPopupScreen popup = UnityEngine.Object.FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();
        popup.Show();
        popup.Setup(Localization.Get("PopupTitlePilot"), string.Format(Localization.Get("FreeFlightEnoughtCoins"), App.User.Regions.Top.Title), InfoPopupScreen.PopupButtonNo, InfoPopupScreen.PopupButtonYes);
        popup.EventButtonPressed += GotoSpecialMission;
        popup.EventCancelPressed += CancelPopup;
    }

    private void GotoSpecialMission() {
        InfoPopupScreen popup = UnityEngine.Object.FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();
        popup.EventButtonPressed -= GotoSpecialMission;
        popup.EventCancelPressed -= CancelPopup;

        // Accepting leaves for mode select with a null region.
        App.GotoModeSelect(null);
    }

    private void CancelPopup() {
        InfoPopupScreen popup = UnityEngine.Object.FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();
        popup.EventButtonPressed -= GotoSpecialMission;
        popup.EventCancelPressed -= CancelPopup;

        // If the pause screen was open, the toggle resumes through Resume. Otherwise only
        // ResumeLogic undoes the freeze from AlertEnoughCoins.
        if (_paused) {
            ToglePauseGame();
        } else {
            ResumeLogic();
        }
    }

    private void ResetGliderFreeFlight() {
        // Wired in Awake only for gliders in free flight.
        _freeFlightController.ResetGlider();
    }
}
