using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Framework;
using UnityEngine;

/// The game's static facade: the one App object, made by the first scene and kept across scenes. It owns
/// the player, the store and the services, saves and loads the game and switches scenes.
public class App : Framework.AppBase<App>
{
	public const string HomeScene = "Home";
	public const string ModeSelectScene = "ModeSelect";
	public const string AirplaneSelectScene = "AirplaneSelect";

	/// The level being played: what PlayLevel was last given.
	public class PlayedLevel
	{
		public PlayedLevel(LevelData level) { Level = level; }

		public LevelData Level { get; private set; }

		public T GetLevel<T>() where T : LevelData { return Level as T; }
	}

	[SerializeField] private AirplaneData _starterAirplane;
	[SerializeField] private RegionData[] _regions = new RegionData[0];
	[SerializeField] private int _startSoftCurrency = 500;

	User _user;
	Bundles _bundles;
	Store _store;
	Offers _offers;
	RemoteConfig _remoteConfig;
	ABTestManager _abTestManager;
	AdsManager _ads;
	CrossPromo _crossPromo;
	Social.AchievementManager _achievements;
	Quality _quality;
	OneTimeOfferManager _oneTimeOfferManager;
	RouletteManager _rouletteManager;
	ScreenOverlay _screenOverlay;
	string _levelLoading;
	float _levelRequested;
	float _sessionStart;

	public static event Action<string, int> LevelLoaded;

	public static User User { get { return Instance._user; } }
	public static Bundles Bundles { get { return Instance._bundles; } }
	public static Store Store { get { return Instance._store; } }
	public static Offers Offers { get { return Instance._offers; } }
	public static RemoteConfig RemoteConfig { get { return Instance._remoteConfig; } }
	public static ABTestManager ABTestManager { get { return Instance._abTestManager; } }
	public static AdsManager Ads { get { return Instance._ads; } }
	public static CrossPromo CrossPromo { get { return Instance._crossPromo; } }
	public static Social.AchievementManager Achievements { get { return Instance._achievements; } }
	public static Quality Quality { get { return Instance._quality; } }
	public static OneTimeOfferManager OneTimeOfferManager { get { return Instance._oneTimeOfferManager; } }
	public static RouletteManager RouletteManager { get { return Instance._rouletteManager; } }
	public static ScreenOverlay ScreenOverlay { get { return Instance._screenOverlay; } }

	/// The objectives a free-flight spot offered, kept while the player picks another airplane.
	public static List<PassengersObjectiveSave> SavedObjectives { get; set; }

	/// The region mission select opens on; null for the furthest one.
	public static RegionData InitialRegion { get; private set; }

	public static PlayedLevel LastPlayedLevel { get; private set; }

	public static SystemLanguage CurrentLanguage { get { return Application.systemLanguage; } }

	/// The player's id on the game's servers: made once and kept.
	public static string UserId
	{
		get
		{
			if (!PlayerPrefs.HasKey("App.UserId"))
			{
				PlayerPrefs.SetString("App.UserId", Guid.NewGuid().ToString("N"));
				PlayerPrefs.Save();
			}
			return PlayerPrefs.GetString("App.UserId");
		}
	}

	/// Seconds since this session started.
	public static float SessionLength { get { return Time.realtimeSinceStartup - Instance._sessionStart; } }

	public static bool ShowAds { get; set; }

	public static bool AudioEnabled
	{
		get { return PlayerPrefs.GetInt("App.AudioEnabled", 1) == 1; }
		set
		{
			PlayerPrefs.SetInt("App.AudioEnabled", value ? 1 : 0);
			PlayerPrefs.Save();
			AudioListener.volume = value ? 1 : 0;
		}
	}

	public static bool MusicEnabled
	{
		get { return PlayerPrefs.GetInt("App.MusicEnabled", 1) == 1; }
		set
		{
			PlayerPrefs.SetInt("App.MusicEnabled", value ? 1 : 0);
			PlayerPrefs.Save();
			Music.Pause = !value;
		}
	}

	static string SavePath { get { return Path.Combine(Application.persistentDataPath, "game.save"); } }

	protected override void Awake()
	{
		base.Awake();
		if (Instance != this)
		{
			return;
		}
		_sessionStart = Time.realtimeSinceStartup;
		ShowAds = true;
		AudioListener.volume = AudioEnabled ? 1 : 0;
		Music.Pause = !MusicEnabled;
		_remoteConfig = GetComponent<RemoteConfig>();
		_abTestManager = GetComponent<ABTestManager>();
		_ads = GetComponent<AdsManager>();
		_crossPromo = GetComponent<CrossPromo>();
		_achievements = GetComponent<Social.AchievementManager>();
		_quality = GetComponent<Quality>();
		_oneTimeOfferManager = GetComponent<OneTimeOfferManager>();
		_rouletteManager = GetComponent<RouletteManager>();
		_screenOverlay = GetComponentInChildren<ScreenOverlay>(true);
		AppDateTime.Follow(_remoteConfig);
		_bundles = new Bundles(this);
		_store = new Store(this);
		_offers = new Offers();
		_user = new User(_starterAirplane, _regions, _startSoftCurrency);
		LoadGame();
		_bundles.LoadManifest();
	}

	void Start()
	{
		GotoHome();
	}

	void Update()
	{
		// The level's scene counts as loaded once its scripts have started: one frame after the load (which a
		// restart of the same scene makes after the request).
		if (_levelLoading != null && Application.loadedLevelName == _levelLoading && Time.timeSinceLevelLoad > 0 && Time.time - Time.timeSinceLevelLoad > _levelRequested - 0.01f)
		{
			string scene = _levelLoading;
			_levelLoading = null;
			if (LevelLoaded != null)
			{
				LevelLoaded(scene, LastPlayedLevel.Level.Number);
			}
		}
	}

	void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			SaveGame();
		}
	}

	protected override void OnApplicationQuit()
	{
		PlayerPrefs.SetFloat("TotalSessionTimes", PlayerPrefs.GetFloat("TotalSessionTimes", 0) + SessionLength);
		SaveGame();
		base.OnApplicationQuit();
	}

	enum SaveTag
	{
		User,
		ABTests,
	}

	/// Writes the player and the A/B test groups to the save file.
	public static void SaveGame()
	{
		var document = new SaveDocument();
		document.Root[SaveTag.User] = User.Save(document);
		var abTests = new SaveObject();
		if (ABTestManager != null)
		{
			ABTestManager.SaveABTests(abTests);
		}
		document.Root[SaveTag.ABTests] = abTests;
		document.Write(SavePath);
		PlayerPrefs.Save();
	}

	void LoadGame()
	{
		SaveDocument document = SaveDocument.Read(SavePath);
		if (document == null)
		{
			return;
		}
		_user.Load(document.Root[SaveTag.User] as SaveValue, document);
		if (_abTestManager != null && document.Root[SaveTag.ABTests] is SaveObject abTests)
		{
			_abTestManager.Load(abTests);
		}
	}

	/// Loads the level's scene; LevelLoaded is raised once it runs. Each level played counts toward the
	/// roulette and the one-time offer.
	public static void PlayLevel(LevelData level)
	{
		LastPlayedLevel = new PlayedLevel(level);
		PlayerPrefs.SetInt("RouletteCount", PlayerPrefs.GetInt("RouletteCount", 0) + 1);
		PlayerPrefs.SetInt("OneTimeOfferCount", PlayerPrefs.GetInt("OneTimeOfferCount", 0) + 1);
		Instance._levelLoading = level.SceneName;
		Instance._levelRequested = Time.time;
		Application.LoadLevel(level.SceneName);
	}

	public static void GotoHome()
	{
		Application.LoadLevel(HomeScene);
	}

	public static void GotoModeSelect(RegionData region)
	{
		InitialRegion = region;
		Application.LoadLevel(ModeSelectScene);
	}

	public static void GotoAirplaneSelect()
	{
		Application.LoadLevel(AirplaneSelectScene);
	}

	/// Levels are flown in landscape: the screen stops turning to portrait.
	public static void LockRotation()
	{
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
		Screen.orientation = Screen.orientation == ScreenOrientation.LandscapeRight ? ScreenOrientation.LandscapeRight : ScreenOrientation.LandscapeLeft;
	}

	public static void EnableRotation()
	{
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;
		Screen.orientation = ScreenOrientation.AutoRotation;
	}
}
