// The host's part: the free-flight scene (the spots under the three objective creators, the rescue and drop
// areas, ground and water, the level's common objects and screens), built in code as blank placeholders.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Build;

public static partial class Scenes
{
	const string FreeFlightScene = "FreeFlight";

	static partial void RegisterFreeFlight()
	{
		Engine.RegisterScene(FreeFlightScene, BuildFreeFlight);
		RegisterWreck();
	}

	static void BuildFreeFlight()
	{
		// Ground: the plane at height 0 on the "Terrain" layer; water: solid boxes on the "Water" layer, top at 0.
		Physics.GroundHeight = 0f;
		Physics.GroundLayer = LayerMask.NameToLayer("Terrain");
		GameObject terrain = Object("Terrain");
		terrain.layer = Physics.GroundLayer;
		Physics.GroundCollider = terrain.AddComponent<BoxCollider>();
		WaterBox("Lake", new Vector3(-2000, 0, -2500));
		WaterBox("Harbor", new Vector3(3000, 0, -1000));

		Camera("MainCamera", null, true);
		GameObject overview = Object("OverviewCamera");
		overview.transform.position = new Vector3(0, 600, -2500);
		overview.transform.rotation = Quaternion.Euler(15, 0, 0);
		GameObject start = Object("AirplaneStart");
		start.transform.position = new Vector3(0, 400, -2000);
		Set(Child<FreeFlightController>(null, "FreeFlightController"),
			"_overviewCameraPosition", overview.transform, "_airplaneStart", start.AddComponent<AirplaneStart>());

		RescueArea[] rescue =
		{
			ObjectiveArea<RescueArea>(1, new Vector3(4000, 0, 4000), 150), ObjectiveArea<RescueArea>(2, new Vector3(-4000, 0, 3000), 150),
			ObjectiveArea<RescueArea>(3, new Vector3(0, 0, -5000), 150),
		};
		MissionArea[] drop =
		{
			ObjectiveArea<MissionArea>(1, new Vector3(-3500, 0, -500), 200), ObjectiveArea<MissionArea>(2, new Vector3(3500, 0, 2500), 200),
			ObjectiveArea<MissionArea>(3, new Vector3(1000, 0, 5000), 200),
		};
		GameObject spots = Object("MissionSpots", null, typeof(PassengersObjectiveCreator));
		Set(spots.AddComponent<RescueObjectiveCreator>(), "_areas", rescue.ToList());
		Set(spots.AddComponent<DropObjectiveCreator>(), "_areas", drop.ToList(),
			"_dropObjects", new List<DropObject> { Resources.Load<DropObject>("Prefabs/DropObjects/Crate") });
		LandingSpot(spots, "SpotAirport", new Vector3(0, 0, 0), MissionSpot.SpotPlaceType.Ground);
		LandingSpot(spots, "SpotFarm", new Vector3(2500, 0, 1500), MissionSpot.SpotPlaceType.Ground);
		LandingSpot(spots, "SpotVillage", new Vector3(-2500, 0, 2000), MissionSpot.SpotPlaceType.Ground);
		LandingSpot(spots, "SpotIsland", new Vector3(1500, 0, -3000), MissionSpot.SpotPlaceType.Ground);
		LandingSpot(spots, "SpotLake", new Vector3(-2000, 0, -2500), MissionSpot.SpotPlaceType.Water);
		LandingSpot(spots, "SpotHarbor", new Vector3(3000, 0, -1000), MissionSpot.SpotPlaceType.Water);
		Object("FlightShortcut", null, typeof(FlightShortcut));
		// The world (example/World.cs): balloons, air currents near six points, traffic circling the airfield, a tanker, a bridge over the lake.
		Balloons(null, 20);
		AirCurrents(null, new Vector3(-2000, 0, -1000), new Vector3(2000, 0, -1000), new Vector3(0, 0, 1500), new Vector3(-3000, 0, 3000),
			new Vector3(3000, 0, 3000), new Vector3(0, 0, -4000));
		Vector3[] circuit = { new Vector3(0, 1, 1), new Vector3(1, 1, 0), new Vector3(0, 1, -1), new Vector3(-1, 1, 0), new Vector3(0, 1, 1) };
		AiTraffic(null, "Traffic", 45, circuit.Select(p => p * 800 - new Vector3(0, 500, 0)).ToArray());
		Tanker(null, 120, circuit.Select(p => p * 3000 - new Vector3(0, 1500, 0)).ToArray());
		Bridge(null, new Vector3(-2000, 0, -1850), 1000);
		Object("WorldShortcut", null, typeof(WorldShortcut));
		FreeFlightObjects(LevelScreens());
	}

	/// A solid box on the "Water" layer whose top is the surface at the centre's height.
	static void WaterBox(string name, Vector3 surface)
	{
		GameObject water = Object(name);
		water.layer = LayerMask.NameToLayer("Water");
		water.transform.position = surface + new Vector3(0, -5, 0);
		water.AddComponent<BoxCollider>().size = new Vector3(1000, 10, 1400);
	}

	/// A rescue or drop area: a tall trigger capsule on the Ignore Raycast layer, then the area (a rescue area
	/// has one hidden character to place).
	static T ObjectiveArea<T>(int number, Vector3 position, float radius) where T : MissionArea
	{
		bool isRescue = typeof(T) == typeof(RescueArea);
		GameObject go = Object((isRescue ? "RescueArea" : "DropArea") + number);
		go.layer = 2;
		go.transform.position = position;
		CapsuleCollider capsule = go.AddComponent<CapsuleCollider>();
		capsule.isTrigger = true;
		capsule.radius = radius;
		capsule.height = 3000;
		capsule.direction = 1;
		T area = Set(go.AddComponent<T>(), "_situationDescription", (isRescue ? "RescueSituation" : "DropSituation") + number);
		if (isRescue)
		{
			GameObject character = Object("Character", go);
			character.SetActive(false);
			Set(area, "_characters", new List<GameObject> { character });
		}
		return area;
	}

	/// A landing spot named after its localization key: a trigger box over the runway, its radar marker, the
	/// spawn point on the runway (the airplane's origin 1.6 above the surface) and the icon per mission type.
	static void LandingSpot(GameObject parent, string key, Vector3 position, MissionSpot.SpotPlaceType type)
	{
		GameObject spot = Object(key, parent);
		spot.transform.position = position;
		BoxCollider box = spot.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(60, 30, 600);
		box.center = new Vector3(0, 15, 0);
		spot.AddComponent<VisibleOnRadar>();
		GameObject spawn = Object("SpawnPoint", spot);
		spawn.transform.localPosition = new Vector3(0, 1.6f, -250);
		MissionSpotIcon icon = Child<MissionSpotIcon>(spot, "Icon");
		icon.transform.localPosition = new Vector3(0, 60, 0);
		Set(spot.AddComponent<MissionSpot>(), "_spotName", key, "_spotType", type, "_airplaneSpawnPoint", spawn.transform, "_icon", icon);
		Type typeIcon = typeof(MissionSpotIcon.TypeIcon);
		Set(icon, "_icons", List(typeIcon, Enum.GetValues(typeof(MissionSpot.MissionType)).Cast<object>()
			.Select(t => Value(typeIcon, "_type", t, "_icon", Object(t + "Icon", icon.gameObject))).ToArray()));
	}

	/// The level's screens under a new UI root.
	static GameObject LevelScreens()
	{
		GameObject root = UIRoot();
		Screen<HomeScreen>(root);
		HudScreen hud = Screen<HudScreen>(root);
		GameObject h = hud.gameObject;
		RadarUIController radar = Child<RadarUIController>(h, "Radar");
		GameObject radarIcon = Object("RadarIcon", radar.gameObject, typeof(UISprite));
		radarIcon.SetActive(false);
		Set(radar, "_radarAnchor", Object("RadarAnchor", radar.gameObject).transform, "_radarIcon", radarIcon,
			"_alertTweener", Child<TweenAlpha>(radar.gameObject, "RadarAlert"));
		UIProgressBar throttle = Child<UIProgressBar>(h, "ThrottleBar");
		throttle.value = 0;
		throttle.onChange.Add(new EventDelegate(hud.ThrottleChanged));
		throttle.gameObject.AddComponent<UISprite>();
		GameObject flyAgain = Object("GliderFlyAgainButton", h, typeof(TweenAlpha), typeof(TweenScale));
		flyAgain.AddComponent<UIButton>().onClick.Add(new EventDelegate(hud.GliderFlyAgainPressed));
		GameObject powerup = Object("PowerUpButton", h, typeof(UITexture));
		powerup.AddComponent<UIButton>().onClick.Add(new EventDelegate(hud.PowerUpButtonPressed));
		Set(hud, "_radarUIController", radar,
			"_altitudeUIController", Child<AltitudeUIController>(h, "Altitude", "_maxAltitude", 3000f),
			"_relativeAltitudeUIController", Child<RelativeAltitudeUIController>(h, "RelativeAltitude"),
			"_fadeAfterAltitude", new UITweener[0], "_altitudeToHideInstruments", 3000f, "_radarSize", 60f, "_viewDistance", 3000f,
			"_activatedButton", new Texture2D(1, 1) { name = "ButtonOn" }, "_deactivatedButton", new Texture2D(1, 1) { name = "ButtonOff" },
			"_throttleBar", throttle, "_dropButton", Button(h, "DropButton", hud.Drop), "_gliderFlyAgain", flyAgain, "_powerUpButton", powerup);
		foreach (string tween in new[] { "_radioSpeaker", "_checkpointFeedback", "_tryAgainFeedback", "_missionCompletedFeedback", "_passengerFluxFeedback", "_collectStarFeedback" })
		{
			Set(hud, tween, Child<TweenAlpha>(h, tween.TrimStart('_')));
		}
		Button(h, "PauseButton", hud.TogglePause);
		Button(h, "BrakesButton", hud.ToggleBrakes);
		Button(h, "LandingGearButton", hud.ToggleLandingGear);

		PauseScreen pause = Screen<PauseScreen>(root);
		Button(pause.gameObject, "ResumeButton", pause.TogglePause);
		Button(pause.gameObject, "ExitButton", pause.ExitMission);
		Button(pause.gameObject, "RestartButton", pause.RestartMission);
		AirplaneOffer offer = Screen<AirplaneOffer>(root);
		Button(offer.gameObject, "BuyOfferButton", offer.Buy);
		MissionFailScreen fail = Screen<MissionFailScreen>(root, "_offerScreen", offer);
		Button(fail.gameObject, "ContinueButton", fail.Continue);
		Button(fail.gameObject, "RetryButton", fail.RetryMission);
		Button(fail.gameObject, "RestartMissionButton", fail.RestartMission);
		LevelUpPopup levelUp = Screen<LevelUpPopup>(root);
		Button(levelUp.gameObject, "LevelUpCloseButton", levelUp.Close);
		Screen<MissionCompleteScreen>(root, "_levelUpPopup", levelUp);
		Screen<WarningOutOfBounds>(root);
		Screen<WarningMaxAltitude>(root);
		Popup(root);

		// The objectives window: a template item (not under the list, which Hide empties) copied per objective.
		FreeFlightMissionScreen missions = Screen<FreeFlightMissionScreen>(root);
		GameObject item = Object("ObjectiveItem", missions.gameObject);
		item.SetActive(false);
		item.AddComponent<BoxCollider2D>().size = new Vector2(600, 120);
		Set(item.AddComponent<FreeFlightMissionButton>(),
			"_distanceRangesObjects", Enumerable.Range(1, 3).Select(i => Object("Distance" + i, item)).ToArray(),
			"_distanceRangesValues", new float[] { 0, 2000, 4000 });
		Object("AcceptButton", item, typeof(UIButton), typeof(AcceptObjective));
		Set(missions, "_listItem", item, "_listAnchor", Child<UIScrollView>(missions.gameObject, "ObjectiveList"));
		Button(missions.gameObject, "HangarButton", missions.HangarButton);
		return root;
	}

	/// The spawner with its four (disabled) controllers, the map's bounds, the radio, the checkpoints
	/// (auto-saved in free flight) and the level controller wired to the screens.
	static void FreeFlightObjects(GameObject root)
	{
		GameObject spawner = Object("AirplaneSpawner", null, typeof(AirplaneSpawner));
		foreach (Type controller in new[] { typeof(ArcadeAirplaneController), typeof(SimulationAirplaneController), typeof(KeyboardAirplaneController), typeof(AutoAirplaneController) })
		{
			((Behaviour)spawner.AddComponent(controller)).enabled = false;
		}
		// 30 km: Balloon.PlaceRandom spreads the balloons over ±15 km.
		Child<MapBounds>(null, "MapBounds", "_size", new Vector2(30000, 30000));
		GameObject level = Object("LevelController", null, typeof(AudioSource));
		Set(level.AddComponent<LevelController>(),
			"_homeScreen", root.GetComponentInChildren<HomeScreen>(true), "_hudScreen", root.GetComponentInChildren<HudScreen>(true),
			"_pauseScreen", root.GetComponentInChildren<PauseScreen>(true), "_missionCompleteScreen", root.GetComponentInChildren<MissionCompleteScreen>(true),
			"_missionFailScreen", root.GetComponentInChildren<MissionFailScreen>(true), "_levelUpPopup", root.GetComponentInChildren<LevelUpPopup>(true),
			"_warningOutOfBounds", root.GetComponentInChildren<WarningOutOfBounds>(true), "_warningMaxAltitude", root.GetComponentInChildren<WarningMaxAltitude>(true),
			"_radio", Child<RadioMsgController>(null, "Radio"), "_checkpointController", Child<CheckpointController>(null, "CheckpointController", "_autoRestore", true),
			"_freeFlightMissionScreen", root.GetComponentInChildren<FreeFlightMissionScreen>(true));
	}
}

/// The accept button of an objective in the free-flight window, wired to its own item's Accept; named
/// Accept1, Accept2... after its place in the list, so that a person taps the one they read.
class AcceptObjective : MonoBehaviour
{
	void Start()
	{
		name = "Accept" + (transform.parent.GetSiblingIndex() + 1);
	}

	void OnClick()
	{
		GetComponentInParent<FreeFlightMissionButton>().Accept();
	}
}

/// The host's shortcut in place of flying there by hand (no command drags the HUD's throttle slider):
/// `call FlightShortcut.LandAt SpotFarm` puts the airplane at rest on that spot's runway, where its own physics
/// brings it to Landed; `call FlightShortcut.FlyToObjective` puts it in flight 300 m short of the objective's
/// target on the map, heading for it; `call FlightShortcut.Spots` prints each spot's mission type (its icon).
public class FlightShortcut : MonoBehaviour
{
	public void LandAt(string spot)
	{
		GameObject found = GameObject.Find(spot);
		if (found == null || found.GetComponent<MissionSpot>() == null)
		{
			Debug.Log("no spot " + spot);
			return;
		}
		Transform point = found.GetComponent<MissionSpot>().AirplaneSpawnPoint;
		FindObjectOfType<Airplane>().RestoreSnapshot(new AirplaneSnapshot(point.position, point.rotation, Vector3.zero, 0f, Airplane.State.LandingReduceSpeed));
	}

	public void FlyToObjective()
	{
		FreeFlightObjective objective = FindObjectOfType<FreeFlightController>().GetObjective();
		if (objective == null)
		{
			Debug.Log("no objective running");
			return;
		}
		Vector3 at = objective.MapPosition() + new Vector3(0, 200, -300);
		FindObjectOfType<Airplane>().RestoreSnapshot(new AirplaneSnapshot(at, Quaternion.identity, new Vector3(0, 0, 40), 1f, Airplane.State.Flying));
	}

	public void Spots()
	{
		foreach (MissionSpot spot in FindObjectsOfType<MissionSpot>())
		{
			Debug.Log(spot.name + ": " + spot.CurrentType);
		}
	}
}
