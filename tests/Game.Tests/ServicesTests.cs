using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// A services test: the game's servers are a stand-in of its own serving a copy of the example's files (the remote
/// config edited as the test needs), and each start begins from the static state of a fresh run.
public abstract class ServerTest : GameTest
{
	/// <summary>
	/// The server URL as it was before any test changed it, put back in Dispose.
	/// </summary>
	readonly string _server = WWW.Server;
	protected LocalServer Server;

	protected static string ConfigPath { get { return Path.Combine(Application.dataFolder, "www/s3.amazonaws.com/s3.studio.example/flightsim/config100_android.json"); } }

	protected void Serve(Action<JObject> edit = null, bool start = true)
	{
		// Serve can be called again within a test; the previous server is disposed and the files
		// are copied afresh, which also drops earlier config edits.
		Server?.Dispose();
		string from = Path.Combine(AppContext.BaseDirectory, "www");
		foreach (string f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
		{
			// Keeps each file's path relative to the source www folder.
			string to = Path.Combine(Application.dataFolder, "www") + f.Substring(from.Length);
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(f, to, true);
		}
		JObject config = JObject.Parse(File.ReadAllText(ConfigPath));
		edit?.Invoke(config);
		File.WriteAllText(ConfigPath, config.ToString());
		Server = new LocalServer(Path.Combine(Application.dataFolder, "www")) { Echo = false };
		// With start false the server exists but is not answering until a test calls Start, so
		// requests made before then fail.
		if (start) Server.Start();
		WWW.Server = Server.Url;
	}

	protected static void Start()
	{
		// Before every start, including restarts, the initializer's static _initialized is set
		// false and _state is set to the enum value 2 through reflection.
		typeof(Ads.AppLovinInitializer).GetField("_initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		FieldInfo state = typeof(Ads.BRIBEVELPickFu).GetField("_state", BindingFlags.NonPublic | BindingFlags.Static);
		state.SetValue(null, Enum.ToObject(state.FieldType, 2));
		Host.Start();
		Frames(2);
	}

	protected static void Restart()
	{
		Application.Quit();
		Engine.Reset();
		Start();
	}

	protected static TopazAndroidAnalyticsLogger.Event[] Logged(string prefix)
	{
		return TopazAndroidAnalyticsLogger.Recorded.Where(e => e.Id.StartsWith(prefix)).ToArray();
	}

	/// <summary>
	/// Recorded is static, so it is emptied for each test instance.
	/// </summary>
	protected ServerTest() { TopazAndroidAnalyticsLogger.Recorded.Clear(); }

	public override void Dispose()
	{
		Server?.Dispose();
		WWW.Server = _server;
		base.Dispose();
	}
}

/// Remote config, A/B tests, analytics, churn, cross-promo, notifications, quality, achievements and rating.
public class ServicesTests : ServerTest
{
	/// <summary>
	/// Holds the two fields read from a provider entry of the remote config.
	/// </summary>
	class Provider { public bool Enabled; public int Priority; }

	[Fact]
	public void TheRemoteConfigAndChurnListAreDownloadedCachedAndUsedWhenTheServerIsDown()
	{
		Serve();
		Start();
		Assert.Equal(3, App.RemoteConfig.Get<Provider>("AdColony").Priority);
		Assert.NotEmpty(Logged("RemoteConfigUpdated").Single().Parameters["Hash"] as string);
		Assert.Equal("at_risk", Object.FindObjectOfType<Churn>().GetUserInfo().segment);
		Assert.Contains("GET /203.0.113.10/request_segment?fiu=" + App.UserId + " 200", Server.Requests);
		// With the server stopped, the restart must still know the provider priority and the churn
		// info, and reports no internet connection.
		Server.Stop();
		Restart();
		Engine.Run(1);
		Assert.False(App.RemoteConfig.HasInternetConnection);
		Assert.Equal(3, App.RemoteConfig.Get<Provider>("AdColony").Priority);
		Assert.Equal("ajsiosdjf", Object.FindObjectOfType<Churn>().GetUserInfo().fiu);
	}

	[Fact]
	public void AnUnreachableServerIsTriedAgainAMinuteLaterAndA404StopsTheRetries()
	{
		Serve(start: false);
		// The config file is deleted and the server is not running, so the first try fails; once
		// the server starts, 180 seconds yield exactly one config request, a 404, after which the
		// connection counts as up and no provider is known.
		File.Delete(ConfigPath);
		Start();
		Engine.Run(1);
		Assert.False(App.RemoteConfig.HasInternetConnection);
		Server.Start();
		Engine.Run(180);
		Assert.True(App.RemoteConfig.HasInternetConnection);
		Assert.Equal(new[] { "GET /s3.amazonaws.com/s3.studio.example/flightsim/config100_android.json 404" }, Server.Requests.Where(r => r.Contains("config100")));
		Assert.Null(App.RemoteConfig.Get<Provider>("AdColony"));
	}

	[Fact]
	public void ADisabledConfigTurnsChurnCrossPromoAndRatingOff()
	{
		// Sets Enabled to false on every top-level entry that has that key.
		Serve(j => { foreach (JProperty p in j.Properties()) if (p.Value["Enabled"] != null) p.Value["Enabled"] = false; });
		Start();
		Engine.Run(1);
		Assert.Null(Object.FindObjectOfType<Churn>().GetUserInfo());
		Assert.Null(App.CrossPromo.GetCampaign());
		Assert.False(AppRater.AskForRating(9, 99));
	}

	[Fact]
	public void ABTestGroupsAreDrawnOnceSentToAnalyticsAndKeptAfterARestart()
	{
		// The rouletteDiscount array is edited to (0, 0, 1) for the first start; the restart uses
		// the unedited config and must still report group 2, with four ABTest_ events logged in
		// all.
		Serve(j => j["ABTestManager"]["Tests"]["rouletteDiscount"] = new JArray(0, 0, 1));
		Start();
		Engine.Run(1);
		App.ABTestManager.OnRemoteConfigUpdate();
		Serve();
		Restart();
		Engine.Run(1);
		Assert.Equal(2, App.ABTestManager.GetGroup(ABTestManager.TestGroup.rouletteDiscount));
		Assert.Equal("2", Logged("ABTest_rouletteDiscount").Single(e => e.Id.EndsWith("_2")).Parameters["ABTest_rouletteDiscount"]);
		Assert.Equal(4, Logged("ABTest_").Length);
	}

	[Fact]
	public void EventsReachTheLoggerWithTheirParametersAndASingleTimeEventOnceAcrossRestarts()
	{
		// The free flight is started once per run over two runs, and three StartFreeFlight events
		// are logged; entry 1 carries a flight time of 0 and the collected balloon count.
		for (int run = 0; run < 2; run++)
		{
			if (run == 0) Start(); else Restart();
			App.PlayLevel(App.User.Regions[0].FreeFlightMission);
			Frames(3);
		}
		var logged = Logged("StartFreeFlight");
		Assert.Equal(3, logged.Length);
		Assert.Equal(0f, logged[1].Parameters["TotalFlightTime"]);
		Assert.Equal(App.User.TotalLoons, logged[1].Parameters["CollectedBalloons"]);
	}

	[Fact]
	public void CrossPromoCachesTheImageAndItsScreenShowsClosesAndOpensTheApp()
	{
		Start();
		Engine.Run(1);
		Assert.True(File.Exists(App.CrossPromo.GetCampaign().ImageCachePath));
		// Marking rating as already asked keeps its popup away, and deleting the shown-campaign
		// key in each loop lets the campaign be shown again; the close button appears only after
		// the wait.
		PlayerPrefs.SetInt("AppRaterAskedForRating", 1);
		for (int i = 0; i < 2; i++)
		{
			PlayerPrefs.DeleteKey("ShownCampaignhelipilot01");
			App.GotoModeSelect(App.User.Regions[0]);
			Engine.Run(1.5f);
			Assert.NotNull(Object.FindObjectOfType<CrossPromoScreen>());
			Assert.Null(GameObject.Find("CrossPromoCloseButton"));
			Engine.Run(5);
			Host.Tap(i == 0 ? "CrossPromoCloseButton" : "CrossPromoShowAppButton");
			Assert.Null(App.CrossPromo.GetCampaign());
		}
		Assert.Equal(new[] { "CP_Display", "CP_Dismiss", "CP_Display", "CP_Accept" }, Logged("CP_").Select(e => e.Id));
		Assert.Equal("market://details?id=com.example.helipilot", Application.OpenedUrls.Single());
	}

	[Fact]
	public void ThePushTokenIsPostedThePauseSavesAndLocalNotificationsAreScheduledOnPauseAndQuit()
	{
		Serve();
		Start();
		// The registration callback posts the token with the user id, and the post ends with an
		// empty tz and build 100.
		Host.Call("Notifications.OnRegistrationSucceeded", new[] { "token1" });
		Frames(3);
		Assert.StartsWith("/push.example/apps/flightpilot/notifiers/gcm/device token=token1&user_id=" + App.UserId + "&locale=", Server.Posts.Single());
		Assert.EndsWith("&tz=&build_n=100", Server.Posts.Single());
		Assert.Single(Logged("RemoteNotificationTokenSent"));
		string save = Path.Combine(Application.persistentDataPath, "game.save");
		File.Delete(save);
		// Pausing writes game.save and schedules 6 notifications of type 2 more than 23 hours
		// away; resuming clears them and quitting schedules 6 again.
		Engine.SendAll("OnApplicationPause", true);
		Assert.True(File.Exists(save));
		Assert.Equal(6, GameNotificationServices.Scheduled.Count(n => n.type == 2 && n.fireUTCDate > DateTime.UtcNow.AddHours(23)));
		Engine.SendAll("OnApplicationPause", false);
		Assert.Empty(GameNotificationServices.Scheduled);
		Application.Quit();
		Assert.Equal(6, GameNotificationServices.Scheduled.Count);
	}

	[Fact]
	public void TheQualityLevelIsChosenForTheDeviceAndApplied()
	{
		// The device model is restored in finally, so it is reset even if Start throws.
		string device = SystemInfo.deviceModel;
		SystemInfo.deviceModel = "HTC HTC One";
		try
		{
			Start();
		}
		finally
		{
			SystemInfo.deviceModel = device;
		}
		Assert.Equal(2, QualitySettings.GetQualityLevel());
		Assert.True(App.Quality.ProjectedShadow);
		Assert.Equal(60, Application.targetFrameRate);
		// Dropping to quality level 0 sets the shader LOD to 200 and turns level fog off after a
		// frame.
		QualitySettings.SetQualityLevel(0, true);
		Frames(1);
		Assert.Equal(200, Shader.globalMaximumLOD);
		Assert.False(App.Quality.LevelFog);
	}

	[Fact]
	public void RatingIsAskedWithEnoughStarsOnceAndYesOpensTheStore()
	{
		Start();
		Engine.Run(1);
		// The pairs (2, 6) and (3, 5) are refused and (3, 6) accepted; after Yes and a restart the
		// same pair is refused, so the answer is kept.
		Assert.False(AppRater.AskForRating(2, 6));
		Assert.False(AppRater.AskForRating(3, 5));
		Assert.True(AppRater.AskForRating(3, 6));
		Assert.NotNull(Object.FindObjectOfType<InfoPopupScreen>());
		Host.Tap("ButtonRight");
		Assert.Equal("market://details?id=com.example.flightpilot", Application.OpenedUrls.Single());
		Restart();
		Assert.False(AppRater.AskForRating(3, 6));
	}
}
