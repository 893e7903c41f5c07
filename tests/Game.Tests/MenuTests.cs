/*
 * Tests mode select and mission select. Each test starts the host, and Enter goes to mode select
 * for a region, then runs two frames and a given number of seconds. Win gives three-star wins in
 * region 0, Mission builds a mission button name and Item finds a carousel entry by name. The
 * tests cover mode routing, locked regions, unlocking by stars and saving, the briefing, the
 * airplane download, the daily ticket, the special pack countdown and the promotion chain.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// Mode select and mission select: the carousel, the briefing, the daily ticket and the promotion chain.
public class MenuTests : GameTest
{
	public MenuTests()
	{
		Host.Start();
		Frames(2);
	}

	static RegionData Region(int i) { return App.User.Regions[i]; }

	/// Wins the first missions of region 0 with three stars; two of them (6 stars) unlock region 1.
	static void Win(int missing = 0)
	{
		// The last `missing` missions of the region are left unwon.
		for (int i = 0; i < Region(0).Levels.Count - missing; i++) Region(0)[i].Win(true, true, true);
	}

	/// <summary>
	/// For example, region 1's mission with Number 3 gives "Mission1_3".
	/// </summary>
	static string Mission(int region, int index) { return "Mission" + region + "_" + Region(region)[index].Number; }

	static void Enter(RegionData region = null, float seconds = 0.5f)
	{
		App.GotoModeSelect(region);
		Frames(2);
		Engine.Run(seconds);
	}

	static T Find<T>() where T : UIScreen { return Object.FindObjectOfType<ScreenController>().GetScreen<T>(); }

	static MissionButtonsListItem Item(int region)
	{
		// Single throws if there is no entry with that name or more than one.
		return Object.FindObjectsOfType<MissionButtonsListItem>().Single(i => i.name == "Region" + region);
	}

	[Fact]
	public void ModeSelectOpensMissionsOrFreeFlightAndBackGoesHome()
	{
		Enter();
		Assert.True(Find<ModeSelectController>().IsActive());
		Host.Tap("MissionsButton");
		Assert.True(Find<MissionSelectController>().IsActive());
		Assert.False(Find<ModeSelectController>().IsActive());
		// Enter is called again before each route, because the previous tap left mode select.
		Enter();
		Host.Tap("BackButton");
		Frames(1);
		Assert.Equal(App.HomeScene, Application.loadedLevelName);
		Enter();
		Host.Tap("FreeFlightButton");
		Frames(1);
		Assert.Equal(App.AirplaneSelectScene, Application.loadedLevelName);
		Assert.Same(Region(0).FreeFlightMission, App.User.Regions.SelectedLevel);
	}

	[Fact]
	public void ALockedRegionShowsTheStarsNeededAndOpensNothing()
	{
		App.User.Regions.Selected = Region(1);
		Enter();
		Assert.True(Get<GameObject>(Find<ModeSelectController>(), "_lockedGroup").activeSelf);
		Assert.Equal("6", Get<UILabel>(Find<ModeSelectController>(), "_starsNeededlabel").text);
		// None of these taps opens anything while the region is locked, so the scene stays at mode
		// select.
		Host.Tap("FreeFlightButton");
		Host.Tap("MissionsButton");
		Host.Tap(Mission(1, 0));
		Host.Tap("FreeFlight1");
		Frames(1);
		Assert.True(Get<GameObject>(Item(1), "_lockedGroup").activeSelf);
		Assert.False(Find<MissionBriefingController>().IsActive());
		Assert.Equal(App.ModeSelectScene, Application.loadedLevelName);
	}

	[Fact]
	public void TheCarouselUnlocksARegionByItsStarsSavesItAndShowsItOnce()
	{
		Win(4);
		Region(0)[1].Win(true, true, false);
		// With the last four missions unwon and the second won with two stars, the region 0 stars
		// fall short, and only two carousel entries appear.
		Enter(Region(0));
		Assert.Equal(2, Object.FindObjectsOfType<MissionButtonsListItem>().Length);
		Assert.False(Region(1).IsUnlocked);
		// One more three-star mission brings the total up to the unlock.
		Win(3);
		Enter(Region(0));
		Assert.True(Region(1).IsUnlocked);
		// On the visit that unlocks region 1, the carousel stays on region 0 and shows the unlock
		// feedback on region 1's entry.
		Assert.Equal("Region0", Find<MissionSelectController>().GetComponentInChildren<UICenterOnChild>().centeredObject.name);
		Assert.True(Get<GameObject>(Item(1), "_unlockFeedback").activeSelf);
		Application.Quit();
		Engine.Reset();
		Host.Start();
		Frames(2);
		Assert.True(Region(1).IsUnlocked);
		Enter();
		Host.Tap("MissionsButton");
		Engine.Run(0.5f);
		// After a restart, the unlock is saved: the carousel opens on region 1 and does not show
		// the feedback again.
		Assert.Equal("Region1", Find<MissionSelectController>().GetComponentInChildren<UICenterOnChild>().centeredObject.name);
		Assert.False(Get<GameObject>(Item(1), "_unlockFeedback").activeSelf);
	}

	[Fact]
	public void AMissionOpensItsBriefingAndPlayGoesToAirplaneSelect()
	{
		Enter(Region(0));
		Host.Tap(Mission(0, 0));
		Assert.Contains(((MissionData)Region(0)[0]).Summary, Host.Screen());
		Host.Tap("PlayButton");
		Frames(1);
		Assert.Equal(App.AirplaneSelectScene, Application.loadedLevelName);
		Assert.Same(Region(0)[0], App.User.Regions.SelectedLevel);
	}

	[Fact]
	public void AMissionWaitsForItsAirplaneDownloadAndShowsNoConnection()
	{
		Win();
		// Offline, Play shows NoConnection and does not leave the briefing.
		Application.internetReachability = NetworkReachability.NotReachable;
		Enter(Region(1));
		Host.Tap(Mission(1, 0));
		Host.Tap("PlayButton");
		Assert.True(GameObject.Find("NoConnection").activeInHierarchy);
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Host.Tap("CloseBriefingButton");
		Host.Tap(Mission(1, 0));
		Host.Tap("PlayButton");
		// Back online, Play shows download progress in MB and stays in mode select until the
		// download ends, about two seconds later.
		Assert.Contains("MB", GameObject.Find("ProgressLabel").GetComponent<UILabel>().text);
		Assert.Equal(App.ModeSelectScene, Application.loadedLevelName);
		Engine.Run(2);
		Assert.Equal(App.AirplaneSelectScene, Application.loadedLevelName);
		Assert.True(Resources.Load<AirplaneData>("Airplanes/Seaplane").IsReady);
	}

	static void WaitFor(Func<bool> condition)
	{
		// Up to 500 tries, each with a real 10 ms sleep and one frame, for conditions that depend
		// on work outside the engine's frames. The final assert fails if the condition was never
		// met.
		for (int i = 0; i < 500 && !condition(); i++)
		{
			System.Threading.Thread.Sleep(10);
			Frames(1);
		}
		Assert.True(condition());
	}

	[Fact]
	public void ADailyTicketIsAddedOnceADayAndSaved()
	{
		WaitFor(() => AppDateTime.Validated);
		Enter(Region(0));
		// Two entries in a row add only one ticket.
		Enter(Region(0));
		Assert.Equal(1, App.User.LotteryTickets);
		// The next reward date is set to between 23.9 and 24 hours ahead.
		Assert.InRange(App.User.LotteryRewardDate, AppDateTime.UtcNow.AddHours(23.9), AppDateTime.UtcNow.AddHours(24));
		// Moving the date back to now makes the next entry due, so it adds a second ticket, which
		// the restart shows was saved.
		App.User.LotteryRewardDate = AppDateTime.UtcNow;
		Enter(Region(0));
		Engine.Reset();
		Host.Start();
		Assert.Equal(2, App.User.LotteryTickets);
	}

	[Fact]
	public void TheSpecialPackCountdownShowsFor48HoursUnlessBought()
	{
		Win();
		Enter(Region(1));
		GameObject pack = Get<GameObject>(Object.FindObjectOfType<TopBarController>(), "_specialPackButton");
		Assert.True(pack.activeSelf);
		// On its first display the countdown starts just under 48 hours, at "47:".
		Assert.StartsWith("47:", pack.GetComponentInChildren<UILabel>().text);
		DateTime start = DateTime.Now.AddHours(-49);
		// The first display is back-dated 49 hours, which is past the 48-hour window, so the
		// button is hidden.
		PlayerPrefs.SetString(Notifications.FirstDisplayDateTimeSaveKey, start.ToShortDateString() + " " + start.ToShortTimeString());
		Enter(Region(1));
		Assert.False(Get<GameObject>(Object.FindObjectOfType<TopBarController>(), "_specialPackButton").activeSelf);
		PlayerPrefs.DeleteKey(Notifications.FirstDisplayDateTimeSaveKey);
		// With no start date saved but the pack marked bought, the button stays hidden.
		PlayerPrefs.SetInt(Notifications.SpecialPackBoughtSaveKey, 1);
		Enter(Region(1));
		Assert.False(Get<GameObject>(Object.FindObjectOfType<TopBarController>(), "_specialPackButton").activeSelf);
	}

	static string Promotion()
	{
		UIScreen shown = Object.FindObjectsOfType<UIScreen>().FirstOrDefault(s => s is InfoPopupScreen || s is CrossPromoScreen
			|| s is StarterPackScreen || s is RouletteScreen || s is OneTimeOfferScreen);
		// Returns the name of the first promotion screen found. With none shown, it reports
		// "Interstitial" if ads are on, or "None".
		return shown != null ? shown.GetType().Name : App.ShowAds ? "Interstitial" : "None";
	}

	[Fact]
	public void ThePromotionChainShowsOneOfferPerEntryInItsOrder()
	{
		Win();
		PlayerPrefs.SetInt("RouletteCount", 5);
		PlayerPrefs.SetInt("OneTimeOfferCount", 5);
		// The Glider download is requested and the cross-promo campaign awaited before the chain
		// runs.
		Resources.Load<AirplaneData>("Airplanes/Glider").Request();
		WaitFor(() => App.CrossPromo.GetCampaign() != null);
		var shown = Enumerable.Range(0, 6).Select(i =>
		{
			// Ads are switched off before each entry, so "Interstitial" is only reported when that
			// entry itself turned them on.
			App.ShowAds = false;
			Enter(Region(1), 3);
			string promotion = Promotion();
			// The cross-promo screen is closed so it is not found again on the next entry.
			Object.FindObjectOfType<CrossPromoScreen>()?.Close();
			return promotion;
		}).ToArray();
		// Six entries give six different results in this fixed order, one offer per entry.
		Assert.Equal(new[] { "InfoPopupScreen", "CrossPromoScreen", "StarterPackScreen", "RouletteScreen", "OneTimeOfferScreen", "Interstitial" }, shown);
	}
}
