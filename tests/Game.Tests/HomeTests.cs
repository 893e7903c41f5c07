/*
 * Tests the home hangar as the program starts it: each test begins with Host.Start and two frames.
 * Restart quits, resets the engine and starts again without touching the data folder, so saved
 * options and progress carry over. The tests cover the hangar contents, the camera drag, options,
 * news, the store, the quit prompt, the play button, save and load, and the back stack.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// The home hangar and its screens, started as the program starts.
public class HomeTests : GameTest
{
	public HomeTests()
	{
		Host.Start();
		Frames(2);
	}

	static void Restart()
	{
		Application.Quit();
		Engine.Reset();
		Host.Start();
		Frames(2);
	}

	static T Active<T>() where T : Component
	{
		return Object.FindObjectOfType<T>();
	}

	[Fact]
	public void StartShowsTheHangarWithTheStarterAirplaneMusicAndTip()
	{
		Assert.Equal(App.HomeScene, Application.loadedLevelName);
		HangarAirplane model = Active<HangarAirplane>();
		Assert.Equal("StarterHangar(Clone)", model.name);
		Assert.Equal(model.CameraDistanceMax, Active<HangarCamera>().DistanceMax);
		Assert.True(Active<MusicContainer>().audio.isPlaying);
		Assert.True(GameObject.Find("TipArrow").activeSelf);
		Assert.Contains("[HangarScreen]", Host.Screen());
	}

	[Fact]
	public void DraggingTheTouchAreaTurnsTheHangarCamera()
	{
		HangarCamera camera = Active<HangarCamera>();
		float yaw = Get<float>(camera, "_targetRotationY");
		GameObject.Find("TouchArea").SendMessage("OnDrag", new Vector2(15, 0));
		// In this drag, 15 units along x turn the camera's target yaw by 30.
		Assert.Equal(yaw + 30, Get<float>(camera, "_targetRotationY"));
	}

	[Fact]
	public void OptionsAreSavedAndShownAgainAfterARestart()
	{
		Host.Call("HomeUIController.Options", new string[0]);
		Assert.NotNull(Active<OptionsScreen>());
		Assert.Contains("V1.0.0(100)", Host.Screen());
		// The audio toggle and the simulation control type are both changed, so the restart checks
		// both settings at once.
		Host.Tap("AudioToggle");
		Host.Call("OptionsScreen.SetControlSimulation", new string[0]);
		Assert.False(App.AudioEnabled);
		Restart();
		Assert.False(App.User.ControlTypeArcade);
		Host.Call("HomeUIController.Options", new string[0]);
		// After the restart, the toggle shows the saved value when the options screen is opened
		// again.
		Assert.False(GameObject.Find("AudioToggle").GetComponent<UIToggle>().value);
		Active<TopBarController>().BackPressed();
		Frames(1);
		Assert.Null(Active<OptionsScreen>());
		Assert.NotNull(Active<HangarScreen>());
	}

	[Fact]
	public void NewsShowsTheRemoteTextMarksItReadAndTheBadgeFollows()
	{
		// Ten frames are run first so the news check has finished and the badge is set.
		Frames(10);
		GameObject badge = GameObject.Find("NewsAlert/alert");
		Assert.True(NewsScreen.HasUnreadNews && badge.activeSelf);
		Host.Call("HomeUIController.News", new string[0]);
		Assert.Contains("New airplanes are coming soon", Host.Screen());
		// Opening the news screen is enough to mark the news read.
		Assert.False(NewsScreen.HasUnreadNews);
		Active<TopBarController>().BackPressed();
		Frames(1);
		Assert.False(badge.activeSelf);
	}

	[Fact]
	public void MoreCoinsAndAirplaneSelectOpenTheStoreBoxAndBackReturns()
	{
		Host.Tap("MoreCoinsButton");
		Frames(1);
		Assert.NotNull(Active<StoreBoxScreen>());
		Assert.True(GameObject.Find("coinsPage").activeSelf);
		Host.Tap("BackButton");
		Frames(1);
		Assert.Null(Active<StoreBoxScreen>());
		Host.Call("HomeUIController.AirplaneSelect", new string[0]);
		Assert.True(GameObject.Find("packagesPage").activeSelf);
	}

	[Fact]
	public void TappingTheBackgroundAsksBeforeQuitting()
	{
		Host.Tap("HomeBackground");
		Assert.NotNull(Active<InfoPopupScreen>());
		// ButtonRight dismisses the prompt without quitting; ButtonLeft confirms the quit.
		Host.Tap("ButtonRight");
		Frames(1);
		Assert.Null(Active<InfoPopupScreen>());
		Assert.False(Application.quitRequested);
		Host.Tap("HomeBackground");
		Host.Tap("ButtonLeft");
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void PlayStartsTheFirstLevelWithTheStarterUntilItIsCompleted()
	{
		// The Cub is selected beforehand to show that mission select replaces it with the Starter.
		App.User.SelectedAirplane = Resources.Load<AirplaneData>("Airplanes/Cub");
		Host.Call("HomeUIController.MissionSelect", new string[0]);
		Assert.Equal("Starter", App.User.SelectedAirplane.Name);
		Assert.Same(App.User.Regions[0].Levels[0], App.LastPlayedLevel.Level);
		Assert.Equal("Tutorial", Application.loadedLevelName);
	}

	[Fact]
	public void TheGameIsSavedAndLoadedBack()
	{
		App.User.SoftCurrency = 1234;
		App.User.XP = 2500;
		// Two of the three win flags are true, and after loading, TotalStars reads 2.
		App.User.Regions[0].Levels[0].Win(true, false, true);
		App.User.Inventory.Add(Resources.Load<AirplaneData>("Airplanes/Cub"));
		App.User.SelectedAirplane = Resources.Load<AirplaneData>("Airplanes/Cub");
		App.SaveGame();
		Restart();
		// The progress label is present right after the restart and gone after one second, by
		// which time the Cub's hangar model is shown.
		Assert.NotNull(GameObject.Find("progressLabel"));
		Engine.Run(1);
		Assert.Equal("CubHangar(Clone)", Active<HangarAirplane>().name);
		Assert.Null(GameObject.Find("progressLabel"));
		Assert.Equal(1234, App.User.SoftCurrency);
		// Level 3 is derived from the saved 2500 XP.
		Assert.Equal(3, App.User.Level);
		Assert.Equal(2, App.User.TotalStars());
		Assert.True(App.User.Inventory.Contains(Resources.Load<AirplaneData>("Airplanes/Cub")));
		Assert.True(App.User.Regions[0].Levels[0].IsCompleted);
	}

	[Fact]
	public void BackReturnsToTheScreenShownBefore()
	{
		ScreenController screens = Active<ScreenController>();
		// Two screens are shown on top of the hangar, so two Back calls are needed to unwind the
		// stack.
		screens.ShowScreen<NewsScreen>();
		screens.ShowScreen<StoreBoxScreen>();
		screens.Back();
		Frames(1);
		Assert.NotNull(Active<NewsScreen>());
		Assert.Null(Active<StoreBoxScreen>());
		screens.Back();
		Frames(1);
		Assert.NotNull(Active<HangarScreen>());
	}
}
