// The host's part: the scenes and prefabs that the engine's scene files held, built in code as blank
// placeholders (objects with the game's components and the wiring a blank default can't give; no art).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using static Build;

public static partial class Scenes
{
	/// <summary>
	/// The scene name Host.Start loads first; BuildInit is registered under it.
	/// </summary>
	public const string First = "Init";

	/// <summary>
	/// The names double as resource path suffixes for the hangar and airplane prefabs. Each one
	/// needs an entry in HangarFigures and in AirplanePowerups.
	/// </summary>
	public static readonly string[] Airplanes = { "Starter", "Cub", "Seaplane", "Glider", "Jet" };

	/// The hangar's bars (max speed, handling, weight; 0 to 1) as each flies (Prefabs.cs, its data's cruise speeds): the
	/// Jet (2000 kg, 8000 thrust) fastest and heaviest, slowest to turn on the same wings; the Glider, no engine, slowest.
	static readonly Dictionary<string, float[]> HangarFigures = new Dictionary<string, float[]>
	{
		{ "Starter", new[] { 0.63f, 1f, 0.5f } }, { "Cub", new[] { 0.63f, 1f, 0.5f } }, { "Seaplane", new[] { 0.6f, 1f, 0.5f } },
		{ "Glider", new[] { 0.47f, 1f, 0.5f } }, { "Jet", new[] { 1f, 0.5f, 1f } },
	};

	/// <summary>
	/// Registers the hangar prefabs and the widget prefab, then the builders for the first and home
	/// scenes, then the other parts' prefabs, menus, airplane select, missions and free flight.
	/// </summary>
	public static void Register()
	{
		foreach (string airplane in Airplanes)
		{
			// Index 0 is max speed, 1 is handling and 2 is weight; for example, the Jet gets 1,
			// 0.5 and 1.
			Resources.Register("Prefabs/Hangar/" + airplane, Engine.Prefab(airplane + "Hangar", go => Set(go.AddComponent<HangarAirplane>(),
				"_maxSpeed", HangarFigures[airplane][0], "_handling", HangarFigures[airplane][1], "_weight", HangarFigures[airplane][2])));
		}
		// The widget's three buttons are relayed to PickA, PickB and Close. Only the close
		// button's object is stored on the widget.
		Resources.Register("WidgetBRIBEVELPickFu", Engine.Prefab("WidgetBRIBEVELPickFu", go =>
		{
			WidgetBRIBEVELPickFu widget = go.AddComponent<WidgetBRIBEVELPickFu>();
			Relay(go, "PictureAButton", "PickA");
			Relay(go, "PictureBButton", "PickB");
			Set(widget, "_closeButton", Relay(go, "CloseButton", "Close").gameObject);
		}));
		Engine.RegisterScene(First, BuildInit);
		Engine.RegisterScene(App.HomeScene, BuildHome);
		RegisterPrefabs();
		RegisterMenus();
		RegisterAirplaneSelect();
		RegisterMissions();
		RegisterFreeFlight();
	}

	static partial void RegisterPrefabs();
	static partial void RegisterMenus();
	static partial void RegisterMissions();
	static partial void RegisterFreeFlight();

	/// The first scene: the App object with its services, kept across scenes.
	static void BuildInit()
	{
		// Every service component goes on this one object, and App is added last of all.
		GameObject app = Object("App");
		app.AddComponent<RemoteConfig>();
		app.AddComponent<ABTestManager>();
		app.AddComponent<AnalyticsManager>();
		app.AddComponent<Churn>();
		app.AddComponent<CrossPromo>();
		Set(app.AddComponent<Notifications>(), "_comeBackMessages", new List<string> { "NotificationComeBack1", "NotificationComeBack2", "NotificationComeBack3" });
		// Three quality levels are built by reflection from field-value pairs, from lowest to
		// highest: frame rate 30, 30, 60; shader LOD 200, 400, 600; terrain pixel error 50, 20, 5.
		// Fields left unnamed keep their defaults.
		Type level = typeof(Quality.Level);
		Set(app.AddComponent<Quality>(), "_levels", List(level,
			Value(level, "_targetFrameRate", 30, "_shaderLod", 200, "_terrainPixelError", 50, "_terrainBaseMapDist", 500, "_terrainDetailLayerDistances", new float[] { 0 }),
			Value(level, "_audioAmbient", true, "_levelFog", true, "_targetFrameRate", 30, "_shaderLod", 400, "_terrainPixelError", 20, "_terrainBaseMapDist", 1000, "_terrainDetail", true, "_terrainDetailLayerDistances", new float[] { 100 }),
			Value(level, "_audioDsp", true, "_audioAmbient", true, "_levelFog", true, "_projectedShadow", true, "_targetFrameRate", 60, "_shaderLod", 600, "_terrainPixelError", 5, "_terrainBaseMapDist", 2000, "_terrainDetail", true, "_terrainDetailLayerDistances", new float[] { 250 })));
		// Achievement is a non-public nested type, so it is fetched by reflection. One entry is
		// made per AchievementType value, with the id "achievement." plus the value's name and 100
		// steps; Cast<object> passes the boxed enum value to Value.
		Type achievement = typeof(Social.AchievementManager).GetNestedType("Achievement", BindingFlags.NonPublic);
		Set(app.AddComponent<Social.AchievementManager>(), "_achievements", List(achievement,
			Enum.GetValues(typeof(Social.AchievementManager.AchievementType)).Cast<object>()
				.Select(type => Value(achievement, "_IdGooglePlay", "achievement." + type, "_achievementType", type, "_steps", 100f)).ToArray()));
		app.AddComponent<OneTimeOfferManager>();
		app.AddComponent<RouletteManager>();
		app.AddComponent<ReceiptValidator>();
		// The provider components are added before AdsManager, so they are already on the object
		// when it is added.
		foreach (Type provider in new[] { typeof(Ads.AdColony), typeof(Ads.AppLovinInitializer), typeof(Ads.AppLovin), typeof(Ads.AppLovinVideo), typeof(Ads.InMobi), typeof(Ads.UnityAds), typeof(Ads.Vungle), typeof(Ads.BRIBEVELPickFu) })
		{
			app.AddComponent(provider);
		}
		app.AddComponent<AdsManager>();
		app.AddComponent<MusicContainer>();
		Child<ScreenOverlay>(app, "ScreenOverlay");
		// Loads the starter airplane data and every region data under "Regions" from resources.
		Set(app.AddComponent<App>(),
			"_starterAirplane", Resources.Load<AirplaneData>("Airplanes/Starter"),
			"_regions", Resources.LoadAll<RegionData>("Regions"));
	}

	/// The home hangar: the airplane on its spawn point, the orbiting camera and the menu screens.
	static void BuildHome()
	{
		// The hangar airplane's spawn point sits at the origin and is handed to HomeUIController
		// below.
		GameObject spawn = Object("SpawnPoint");
		HangarCamera camera = HangarCamera();

		GameObject root = UIRoot();
		TopBar(root);
		HangarScreen hangar = Screen<HangarScreen>(root);
		Child<NewsAlert>(hangar.gameObject, "NewsAlert");
		WidgetFreeCoins freeCoins = Child<WidgetFreeCoins>(hangar.gameObject, "FreeCoins", "stringButtonLocal", "Home");
		Set(freeCoins, "buttonFreeCoins", Button(freeCoins.gameObject, "FreeCoinsButton", freeCoins.PlayVideoAd));
		// The tip's arrow object is made at the scene root, not under the UI root.
		Set(Child<ObjectEnablerTip>(root, "TapToPlayAndroid"), "_tipObject", Object("TipArrow"));
		OptionsScreen options = Screen<OptionsScreen>(root);
		Set(options,
			"_audioToggle", Toggle(options.gameObject, "AudioToggle", options.AudioPressed),
			"_musicToggle", Toggle(options.gameObject, "MusicToggle", options.MusicPressed));
		Button(options.gameObject, "ArcadeButton", options.SetControlArcade);
		Button(options.gameObject, "SimulationButton", options.SetControlSimulation);
		Screen<NewsScreen>(root, "_emptyText", "NewsEmpty");
		StoreBox(root);
		CoinsPopUp coins = Screen<CoinsPopUp>(root);
		// The coin cards are built under the coins popup's own transform.
		Set(coins, "coinItems", CoinCards(coins.transform));
		Popup(root);

		AirplaneDownloadStatus status = DownloadStatus(root);
		// HomeUIController is wired last, once the camera, spawn point and download status exist.
		Set(Child<HomeUIController>(root, "HomeBackground"),
			"_hangarCamera", camera, "_spawnPoint", spawn.transform,
			"_startPlane", Resources.Load<AirplaneData>("Airplanes/Starter"), "_downloadStatus", status);
	}

	/// The hangar's main camera, orbiting its target as the touch area is dragged.
	public static HangarCamera HangarCamera()
	{
		// The camera is created first and the HangarCamera is added to it. The touch area and the
		// camera target are made at the scene root.
		return Set(Camera("HangarCamera", null, true).AddComponent<HangarCamera>(),
			"_touchController", Child<TouchController>(null, "TouchArea"), "_cameraTarget", Object("CameraTarget").transform);
	}

	/// The info popup with its three buttons wired as the inspector did.
	public static InfoPopupScreen Popup(GameObject root)
	{
		InfoPopupScreen popup = Screen<InfoPopupScreen>(root);
		// The middle and right buttons both call ButtonPressed; only the left one calls
		// CancelPressed.
		Set(popup,
			"_buttonMiddle", Button(popup.gameObject, "ButtonMiddle", popup.ButtonPressed).gameObject,
			"_buttonLeft", Button(popup.gameObject, "ButtonLeft", popup.CancelPressed).gameObject,
			"_buttonRight", Button(popup.gameObject, "ButtonRight", popup.ButtonPressed).gameObject);
		return popup;
	}

	/// <summary>
	/// Adds the callback to the toggle's onChange list and returns the toggle, so the caller can
	/// store it on its screen.
	/// </summary>
	static UIToggle Toggle(GameObject parent, string name, EventDelegate.Callback onChange)
	{
		UIToggle toggle = Child<UIToggle>(parent, name);
		toggle.onChange.Add(new EventDelegate(onChange));
		return toggle;
	}
}
