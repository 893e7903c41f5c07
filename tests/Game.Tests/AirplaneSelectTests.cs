/*
 * Covers the airplane select scene through taps and what the scene then shows. The constructor
 * starts the host, registers the scene and runs two frames. Open marks the Cub's bundle ready in
 * PlayerPrefs unless asked not to, sets the selected level and opens the scene. The small helpers
 * then read labels, the hangar model's name and the three stat bars. RemoteConfig replaces the
 * config data through reflection, and Engine.Reset followed by Host.Start checks what survives a
 * restart.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

/// The airplane select scene: the list for the selected level, the preview, buying with coins, equip and play, back.
public class AirplaneSelectTests : GameTest
{
	static AirplaneData Cub { get { return Resources.Load<AirplaneData>("Airplanes/Cub"); } }

	public AirplaneSelectTests()
	{
		Host.Start();
		Scenes.RegisterAirplaneSelect();
		Frames(2);
	}

	public static void Open(LevelData level, bool cubReady = true)
	{
		// Setting this key marks the Cub's bundle as already downloaded. Passing false leaves it
		// to be fetched, as the download test needs.
		if (cubReady) PlayerPrefs.SetInt("Bundles.Ready.airplane.cub", 1);
		App.User.Regions.SelectedLevel = level;
		App.GotoAirplaneSelect();
		Frames(2);
	}

	static LevelData Level(int region, int level) { return App.User.Regions[region][level]; }

	static string Text(string path) { return GameObject.Find(path).GetComponent<UILabel>().text; }

	/// <summary>
	/// Null when no hangar model exists, as while an airplane is still downloading.
	/// </summary>
	static string Model() { return Object.FindObjectOfType<HangarAirplane>()?.name; }

	/// <summary>
	/// Values come back in the fixed order speed, handling, weight, so indexes 0 to 2 can be
	/// compared between airplanes.
	/// </summary>
	static float[] Bars() { return new[] { "maxSpeedBar", "handlingBar", "weightBar" }.Select(b => GameObject.Find(b).GetComponent<UIProgressBar>().value).ToArray(); }

	/// The remote config as the game's server would send it, once the download at start is over.
	public static void RemoteConfig(string json)
	{
		// Polls up to 500 times, sleeping 5 ms and running a frame each time, until the start-up
		// download clears _downloading. This puts the test's JSON in after that download has
		// finished. Clearing _objectCache drops objects already built from the old data.
		for (int i = 0; i < 500 && Get<bool>(App.RemoteConfig, "_downloading"); i++)
		{
			Thread.Sleep(5);
			Frames(1);
		}
		Set(App.RemoteConfig, "_data", json);
		Get<Dictionary<string, object>>(App.RemoteConfig, "_objectCache").Clear();
	}

	[Fact]
	public void TheListHasTheLevelsAirplanesEquippedFirstWithOwnedMarksAndOffers()
	{
		// Only Glider has an offer in this config, so only it shows an offer label, and Jet must
		// have none.
		RemoteConfig("{\"Offers\":{\"Items\":[{\"ItemId\":\"airplane.glider\",\"OriginalPrice\":1875}]}}");
		App.User.Inventory.Add(Cub);
		App.User.SelectedAirplane = Cub;
		Open(Level(0, 0));
		// The equipped Cub comes first in the list.
		Assert.Equal(new[] { "Cub", "Glider", "Jet", "Seaplane", "Starter" }, Object.FindObjectsOfType<AirplaneButton>().Select(b => b.name));
		Assert.NotNull(GameObject.Find("Starter/ownedGroup"));
		Assert.Null(GameObject.Find("Glider/ownedGroup"));
		Assert.Equal("20%", Text("Glider/offer/offerLabel"));
		Assert.Null(GameObject.Find("Jet/offer"));
		// The second region's first level allows only the Seaplane and shows the requirement
		// label.
		Open(Level(1, 0));
		Assert.Equal(new[] { "Seaplane" }, Object.FindObjectsOfType<AirplaneButton>().Select(b => b.name));
		Assert.NotNull(GameObject.Find("requiredLabel"));
	}

	[Fact]
	public void PickingAReadyAirplaneShowsItsModelAndStatsAtOnce()
	{
		Open(Level(0, 0));
		Assert.Equal("StarterHangar(Clone)", Model());
		Assert.Equal("2", Text("seatsLabel"));
		float[] starter = Bars();
		// The Cub's bundle is ready from Open, so its model and stats change at once. Its
		// 1000-coin price is shown with a thousands separator.
		Host.Tap("Cub");
		Assert.Equal("CubHangar(Clone)", Model());
		Assert.Equal("4", Text("seatsLabel"));
		Assert.Equal("1,000", Text("BuyButton/price"));
		// Marking the Jet ready before the tap lets its stats load too. It is expected to be
		// faster and heavier than the Starter, but with less handling.
		PlayerPrefs.SetInt("Bundles.Ready.airplane.jet", 1);
		Host.Tap("Jet");
		float[] jet = Bars();
		Assert.True(jet[0] > starter[0] && jet[1] < starter[1] && jet[2] > starter[2]);
	}

	[Fact]
	public void AnAirplaneNotYetDownloadedShowsTheErrorOrItsProgressThenItsModel()
	{
		Open(Level(0, 0), false);
		// Offline and not downloaded, tapping the Cub shows only the connection error. Once the
		// network is reachable, a second tap starts the download, whose label shows the size so
		// far against 2.9 MB. One second later the model and buy button appear and the status UI
		// is gone.
		Application.internetReachability = NetworkReachability.NotReachable;
		Host.Tap("Cub");
		Assert.Null(Model());
		Assert.Null(GameObject.Find("infoWindow"));
		Assert.Null(GameObject.Find("BuyButton"));
		Assert.Contains("No internet connection", Host.Screen());
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Host.Tap("Cub");
		Assert.Matches(@"^\d\.\d\d / 2\.9 MB$", Text("progressLabel"));
		Engine.Run(1);
		Assert.Equal("CubHangar(Clone)", Model());
		Assert.NotNull(GameObject.Find("BuyButton"));
		Assert.Null(GameObject.Find("StatusRoot"));
	}

	[Fact]
	public void BuyingWithEnoughCoinsTakesThePriceAndTheAirplaneStaysOwnedAfterARestart()
	{
		// 1200 coins minus the Cub's 1000 leave 200. Engine.Reset and Host.Start then restart the
		// game to check that the purchase and balance were saved.
		App.User.SoftCurrency = 1200;
		Open(Level(0, 0));
		Host.Tap("Cub");
		Host.Tap("BuyButton");
		Assert.Equal(200, App.User.SoftCurrency);
		Assert.NotNull(GameObject.Find("EquipButton"));
		Assert.NotNull(GameObject.Find("Cub/ownedGroup"));
		Engine.Reset();
		Host.Start();
		Assert.True(App.User.Inventory.Contains(Cub));
		Assert.Equal(200, App.User.SoftCurrency);
	}

	[Fact]
	public void TooFewCoinsOpenTheCoinsPopupAndChangeNothing()
	{
		// The starting 500 coins are short of 1000, so buying opens the coins popup and leaves
		// balance and inventory unchanged. Tapping the popup closes it within half a second and
		// leads to the earn-coins text.
		Open(Level(0, 0));
		Host.Tap("Cub");
		Host.Tap("BuyButton");
		Assert.NotNull(Object.FindObjectOfType<CoinsPopUp>());
		Assert.Equal(500, App.User.SoftCurrency);
		Assert.False(App.User.Inventory.Contains(Cub));
		Host.Tap("CoinsPopUp");
		Engine.Run(0.5f);
		Assert.Null(Object.FindObjectOfType<CoinsPopUp>());
		Assert.Contains(Localization.Get("PopupEarnCoins"), Host.Screen());
	}

	[Fact]
	public void EquipSavesTheAirplaneAndPlaysTheSelectedLevel()
	{
		// Equipping from level (0, 1) records that level as the last played and loads the
		// Checkpoints scene, and the Cub stays selected across a restart.
		App.User.Inventory.Add(Cub);
		Open(Level(0, 1));
		Host.Tap("Cub");
		Host.Tap("EquipButton");
		Assert.Same(Level(0, 1), App.LastPlayedLevel.Level);
		Assert.Equal("Checkpoints", Application.loadedLevelName);
		Engine.Reset();
		Host.Start();
		Assert.Same(Cub, App.User.SelectedAirplane);
	}

	[Fact]
	public void BackClosesTheStoreFirstThenReturnsToModeSelect()
	{
		// The first Back only closes the store opened by MoreCoinsButton. The second leaves for
		// mode select, with the first region as the initial one.
		Open(Level(0, 0));
		Host.Tap("MoreCoinsButton");
		Assert.NotNull(GameObject.Find("coinsPage"));
		Host.Tap("BackButton");
		Frames(1);
		Assert.Null(Object.FindObjectOfType<StoreBoxScreen>());
		Assert.NotNull(Object.FindObjectOfType<AirplaneSelectUIController>());
		Host.Tap("BackButton");
		Frames(1);
		Assert.Equal(App.ModeSelectScene, Application.loadedLevelName);
		Assert.Same(App.User.Regions[0], App.InitialRegion);
	}
}
