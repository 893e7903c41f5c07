// The host's part: the mission scenes the missions' data names (Tutorial, Checkpoints, Airport), built as blank
// placeholders: flat ground on the "Terrain" layer, airports with their runways, the mission's objectives in order
// (waypoints and rings, checkpoints, the landing), bonus stars, and the level's objects and screens.
// The home runway is centred on the origin, north-south; the airplane starts at its south end heading north (+z), or
// in the air south of it (the missions gliders fly).
using System.Linq;
using UnityEngine;
using static Build;

public static partial class Scenes
{
	static readonly string[,] LevelTips =
	{
		{ "HoldDevice", "Hold the device level" }, { "Accelerate", "Push the throttle up to take off" },
		{ "TiltToPull", "Tilt the device towards you to pull up" }, { "TiltSideways", "Tilt the device sideways to turn" },
		{ "Checkpoints", "Checkpoints: a retry starts from the last one" }, { "GameSpeed", "Tap x2 to fly faster" },
		{ "SlowDown", "Pull the throttle down to slow down" }, { "WheelBrake", "Brake once the wheels touch the runway" },
		{ "LandingGear", "Open the landing gear before you land" }, { "Objectives", "The radar shows the next objective in green" },
	};

	static partial void RegisterMissions()
	{
		Engine.RegisterScene("Tutorial", BuildTutorial);
		Engine.RegisterScene("Checkpoints", BuildCheckpoints);
		Engine.RegisterScene("Airport", BuildAirportMission);
	}

	/// First flight: a waypoint past the end of the runway, a checkpoint and a ring ahead, a ring after turning back
	/// (the downwind leg), then around again to land on the home runway and stop; two bonus stars in the rings.
	static void BuildTutorial()
	{
		MissionController mission = Mission(0f, 0f);
		RadioMsg welcome = ScriptableObject.CreateInstance<RadioMsg>(), first = ScriptableObject.CreateInstance<RadioMsg>();
		welcome.Init("Welcome to your first flight!", 4f, false, false, false, true);
		first.Init("Take off and fly through the waypoint ahead", 6f, false, true, false, true);
		Set(Area(mission, "Objective1", new Vector3(0, 60, 100), 50, first.Message), "_radioMessages", new System.Collections.Generic.List<RadioMsg> { welcome, first });
		Checkpoint(1, Climb(650), 80);
		Area(mission, "Objective2", Climb(950), 60, "Fly through the ring");
		Area(mission, "Objective3", new Vector3(590, 160, 500), 80, "Turn right and fly back south through the ring");
		Landing(mission, "Objective4", Vector3.zero, "Land back on the runway and stop");
		Star(Climb(950));
		Star(new Vector3(590, 160, 500));
		MissionObjects(new Vector3(0, 0, 1000), new Vector2(8000, 8000));
	}

	/// A race against the clock from an airborne start: three rings in a line north of the airfield in 90 seconds,
	/// a checkpoint before the second and the third, under a ceiling of 800 m; a star in each ring.
	static void BuildCheckpoints()
	{
		MissionController mission = Mission(90f, 800f, new Vector3(0, 300, -1000));
		float[] rings = { 0, 700, 1400 };
		for (int i = 0; i < rings.Length; i++)
		{
			Area(mission, "Ring" + (i + 1), Glide(rings[i]), 60, "Fly through ring " + (i + 1) + " of " + rings.Length);
			Star(Glide(rings[i] - 100));
			if (i > 0) Checkpoint(i, Glide(rings[i] - 300), 80);
		}
		MissionObjects(new Vector3(0, 0, 1000), new Vector2(6000, 8000));
	}

	/// From an airborne start south of the home airfield, fly north to the neighbour airport and land on its
	/// runway; a star on the way. Rain, turbulence up high and a westward crosswind 4 km east of the route.
	static void BuildAirportMission()
	{
		MissionController mission = Mission(0f, 0f, new Vector3(0, 300, -1000));
		Vector3 runway = new Vector3(0, 0, 5200);
		Set(Airport("Neighbour Airport", runway).GetComponent<VisibleOnRadar>(), "_state", MissionRadar.ItemState.Active, "_visibleOutOfView", true);
		Area(mission, "Objective1", Glide(1000), 80, "Head north to the neighbour airport");
		Landing(mission, "Objective2", runway, "Land on the neighbour airport's runway and stop");
		Star(Glide(2500));
		Weather(mission, 1f, 0.2f, new Vector3(4000, 1000, 1000), 270);
		MissionObjects(new Vector3(0, 0, 2500), new Vector2(10000, 10000));
	}

	/// Where an airplane that took off from the spawn point at full throttle, hands off, is when it passes z.
	static Vector3 Climb(float z)
	{
		return new Vector3(0, 0.2f * (z + 70), z);
	}

	/// Where an airplane from the airborne start, throttle closed and hands off once the mission starts, is at z.
	static Vector3 Glide(float z)
	{
		return new Vector3(0, 317 - 0.0613f * (z + 15), z);
	}

	/// The ground, the main camera, the home airport with the spawn point at the south end of its runway, the
	/// overview camera and the mission (its time limit and ceiling, 0 for none; an airborne start, heading north at
	/// 40 m/s and full throttle, for the missions gliders fly).
	static MissionController Mission(float time, float ceiling, Vector3? airborne = null)
	{
		Physics.GroundHeight = 0f;
		Physics.GroundLayer = LayerMask.NameToLayer("Terrain");
		GameObject terrain = Object("Terrain");
		terrain.layer = Physics.GroundLayer;
		Physics.GroundCollider = terrain.AddComponent<BoxCollider>();
		Camera("MainCamera", null, true);
		Airport("Home Airport", Vector3.zero);
		GameObject spawn = Object("SpawnPoint");
		spawn.transform.position = new Vector3(0, Physics.GroundHeight + 1.6f, -550);
		GameObject overview = Object("OverviewCamera");
		overview.transform.position = new Vector3(-200, 80, -700);
		overview.transform.rotation = Quaternion.Euler(10, 20, 0);
		AirplaneStart start = null;
		if (airborne != null)
		{
			start = Child<AirplaneStart>(null, "AirplaneStart");
			start.transform.position = airborne.Value;
		}
		return Child<MissionController>(null, "Mission", "_overviewCameraPosition", overview.transform, "_airplaneSpawnPoint", spawn.transform,
			"_airplaneStart", start, "_missionTime", time, "_maxAllowedAltitude", ceiling);
	}

	/// An airport on the radar with its runway (1200 m north-south, centred there, at ground height).
	static GameObject Airport(string name, Vector3 runwayCentre)
	{
		GameObject airport = Object(name, null, typeof(VisibleOnRadar));
		airport.transform.position = new Vector3(runwayCentre.x, Physics.GroundHeight, runwayCentre.z);
		Object("Runway", airport).transform.localScale = new Vector3(60, 1, 1200);
		return airport;
	}

	/// The next objective of the mission: reach a sphere (a waypoint or a ring).
	static AreaMissionObjective Area(MissionController mission, string name, Vector3 at, float radius, string description)
	{
		GameObject go = Object(name, mission.gameObject);
		go.transform.position = at;
		SphereCollider sphere = go.AddComponent<SphereCollider>();
		sphere.isTrigger = true;
		sphere.radius = radius;
		// Its visual (the ring), shown while it is the current objective: it fades in, then pulses.
		GameObject visual = Object("Visual", go, typeof(MeshRenderer));
		Set(visual.AddComponent<AlphaAnimator>(), "shaderColorParamName", "_Color", "_onDisable", new AlphaAnimator.State(),
			"_onEnable", new AlphaAnimator.State { enable = true, curve = AnimationCurve.Linear(0, 0, 1, 1), speed = 2, alpha2 = 1 },
			"_onLoop", new AlphaAnimator.State { enable = true, curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0)), speed = 1, alpha1 = 1, alpha2 = 0.5f });
		return Set(go.AddComponent<AreaMissionObjective>(), "_description", description, "_visual", visual);
	}

	/// The next objective: come to a stop (Landed) inside the box over that runway.
	static void Landing(MissionController mission, string name, Vector3 runwayCentre, string description)
	{
		GameObject go = Object(name, mission.gameObject);
		go.transform.position = new Vector3(runwayCentre.x, Physics.GroundHeight, runwayCentre.z);
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(60, 20, 1200);
		box.center = new Vector3(0, 10, 0);
		Set(go.AddComponent<AcrobaticMissionObjective>(), "_description", description,
			"_airplaneStates", new[] { Airplane.State.Landed }, "_triggerState", AcrobaticMissionObjective.TriggerState.Stay, "_radarShape", MissionRadar.ItemShape.Square);
	}

	static void Checkpoint(int id, Vector3 at, float radius)
	{
		GameObject go = Object("Checkpoint" + id);
		go.transform.position = at;
		SphereCollider sphere = go.AddComponent<SphereCollider>();
		sphere.isTrigger = true;
		sphere.radius = radius;
		Set(go.AddComponent<CheckpointTrigger>(), "_id", id);
	}

	static void Star(Vector3 at)
	{
		GameObject go = Object("Star");
		go.transform.position = at;
		SphereCollider sphere = go.AddComponent<SphereCollider>();
		sphere.isTrigger = true;
		sphere.radius = 15;
		go.AddComponent<CollectableStar>();
	}

	/// The level's screens (as free flight has them) with the parts their Show methods set before they first
	/// wake, the tips, then the spawner, the bounds, the radio, the checkpoints and, last, the level controller.
	static void MissionObjects(Vector3 centre, Vector2 size)
	{
		GameObject root = LevelScreens();
		for (int i = 0; i < LevelTips.GetLength(0); i++)
		{
			UILabel text = Child<UILabel>(root, LevelTips[i, 0] + "Tip");
			text.text = LevelTips[i, 1];
			Set(Child<ObjectEnablerTip>(root, LevelTips[i, 0]), "_tipObject", text.gameObject);
		}
		HudScreen hud = root.GetComponentInChildren<HudScreen>(true);
		Button(hud.gameObject, "TimeScaleButton", hud.ToggleTimeScale);
		Button(hud.gameObject, "RadarScaleButton", hud.ChangeRadarSize);

		PauseScreen pause = Parts(root.GetComponentInChildren<PauseScreen>(true), "_freeflightGroup", "_missionsGroup");
		Button(pause.gameObject, "CalibrateButton", pause.Calibrate);
		Button(pause.gameObject, "ArcadeButton", pause.SetControlArcade);
		Button(pause.gameObject, "SimulationButton", pause.SetControlSimulation);
		MissionFailScreen fail = Parts(root.GetComponentInChildren<MissionFailScreen>(true), "_causeLabel", "_retryPriceLabel", "_retryGroup", "_noRetryGroup");
		UIButton retry = fail.GetComponentsInChildren<UIButton>(true).First(b => b.name == "RetryButton");
		retry.transform.SetParent(((GameObject)Field(typeof(MissionFailScreen), "_retryGroup").GetValue(fail)).transform, false);
		Set(fail, "_retryButton", retry);
		MissionCompleteScreen complete = Parts(root.GetComponentInChildren<MissionCompleteScreen>(true),
			"_star1", "_star2", "_star3", "_rewardLabel", "_videoRewardLabel", "_xpLabel", "_levelLabel", "_xpBar");
		Button(complete.gameObject, "ContinueButton", complete.Continue);
		for (int i = 1; i <= 3; i++)
		{
			((GameObject)Field(typeof(MissionCompleteScreen), "_star" + i).GetValue(complete)).AddComponent<UILabel>().text = "Star " + i;
		}
		Parts(root.GetComponentInChildren<LevelUpPopup>(true), "_levelLabel");
		// The ceiling warning's ring empties over the 10 s the airplane may stay above it.
		GameObject ceiling = root.GetComponentInChildren<WarningMaxAltitude>(true).gameObject;
		Set(Object("CountDownRing", ceiling, typeof(UISprite)).AddComponent<AutoFillSprite>(), "_curve", AnimationCurve.Linear(0, 1, 10, 0));
		Parts(root.GetComponentInChildren<AirplaneOffer>(true), "_title", "_image");

		GameObject spawner = Object("AirplaneSpawner", null, typeof(AirplaneSpawner));
		foreach (System.Type controller in new[] { typeof(ArcadeAirplaneController), typeof(SimulationAirplaneController), typeof(KeyboardAirplaneController), typeof(AutoAirplaneController) })
		{
			((Behaviour)spawner.AddComponent(controller)).enabled = false;
		}
		Child<MapBounds>(null, "MapBounds", "_size", size).transform.position = centre;
		GameObject level = Object("LevelController", null, typeof(AudioSource));
		Set(level.AddComponent<LevelController>(),
			"_homeScreen", root.GetComponentInChildren<HomeScreen>(true), "_hudScreen", hud, "_pauseScreen", pause,
			"_missionCompleteScreen", complete, "_missionFailScreen", fail, "_levelUpPopup", root.GetComponentInChildren<LevelUpPopup>(true),
			"_warningOutOfBounds", root.GetComponentInChildren<WarningOutOfBounds>(true), "_warningMaxAltitude", root.GetComponentInChildren<WarningMaxAltitude>(true),
			"_radio", Child<RadioMsgController>(null, "Radio"), "_checkpointController", Child<CheckpointController>(null, "CheckpointController", "_autoRestore", false));
	}
}
