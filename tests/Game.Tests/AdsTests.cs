/*
 * Exercises the game's ad layer end to end against a served remote config. Each test serves the
 * config, optionally edited as JSON, before Start or Restart, then advances the engine with
 * Engine.Run. It then checks App.Ads results, the user's soft currency, the screen text,
 * PlayerPrefs and the analytics events the game logged. Provider choice is steered through each
 * provider's Enabled flag and the survey group's settings in that JSON. Server time and A/B test
 * groups are private to the game, so they are set through reflection to reach a later day or
 * another group.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// Ads: interstitials and rewarded videos by the remote config's providers, free coins, the video bonus and the survey.
public class AdsTests : ServerTest
{
	/// <summary>
	/// Ids of the events Logged returns for "ad:", kept in their order, so tests can compare whole
	/// sequences with Assert.Equal.
	/// </summary>
	static string[] AdEvents() { return Logged("ad:").Select(e => e.Id).ToArray(); }

	[Fact]
	public void AnInterstitialShowsThroughTheEnabledProviderOfHighestPriorityAndItsEventsReachAnalytics()
	{
		Serve();
		Start();
		Engine.Run(1);
		Assert.True(App.Ads.ShowInterstitial("MissionSelect"));
		// One second of engine time lets the shown interstitial log its events. The first expected
		// id names no provider ("any"), and the next two name the provider that showed it.
		Engine.Run(1);
		Assert.Equal(new[] { "ad:i:any:r", "ad:i:al:i", "ad:i:al:d" }, AdEvents());
		Assert.Equal("MissionSelect", Logged("ad:i:al:i").Single().Parameters["ad_location"]);
	}

	[Fact]
	public void DisabledProvidersAreSkippedAndWithNoneEnabledNothingShows()
	{
		// Five providers are switched off, yet the interstitial still shows through one left on.
		// Each of the two videos reports true, so watched reaches 2, and the log holds one
		// interstitial id followed by two pairs for the same video provider.
		Serve(j => { foreach (string p in new[] { "AppLovin", "BRIBEVELPickFu", "UnityAds", "AdColony", "AppLovinVideo" }) j[p]["Enabled"] = false; });
		Start();
		Engine.Run(1);
		Assert.True(App.Ads.ShowInterstitial("Home"));
		int watched = 0;
		for (int i = 0; i < 2; i++)
		{
			Assert.True(App.Ads.ShowVideo(w => watched += w ? 1 : 0));
			Engine.Run(1);
		}
		Assert.Equal(2, watched);
		Assert.Equal(new[] { "ad:i:any:r", "ad:v:vu:i", "ad:v:vu:v", "ad:v:vu:i", "ad:v:vu:v" }, AdEvents());
		// A config with two providers turned off, taken up by Restart, leaves the interstitial
		// nowhere to show. ShowInterstitial returns false and the last ad event ends in ":f".
		Serve(j => j["InMobi"]["Enabled"] = j["AppLovin"]["Enabled"] = false);
		Restart();
		Engine.Run(1);
		Assert.False(App.Ads.ShowInterstitial("Home"));
		Assert.Equal("ad:i:any:f", AdEvents().Last());
	}

	[Fact]
	public void AnInterstitialRequestWithNoneLoadedLoadsOne()
	{
		Serve(j => j["AppLovin"]["Enabled"] = false);
		Start();
		Engine.Run(1);
		// The first call uses up the one loaded interstitial, so an immediate second call finds
		// none and returns false. That miss starts a load, and 0.2 seconds later the provider
		// reports ready for "Home" again.
		Assert.True(App.Ads.ShowInterstitial("Home"));
		Assert.False(App.Ads.ShowInterstitial("Home"));
		Engine.Run(0.2f);
		Assert.True(Object.FindObjectOfType<Ads.InMobi>().IsReady("Home"));
	}

	[Fact]
	public void FreeCoinsPlayAVideoAddTheGroupsCoinsOfferOneMoreAndStayHiddenWhenNotVisible()
	{
		// With the survey provider off, the free-coins button plays a video. Each watched video
		// adds 500 coins and the prompt offers one more, so two videos give coins + 1000. Hiding
		// the widget then removes the button within two seconds.
		Serve(j => j["BRIBEVELPickFu"]["Enabled"] = false);
		Start();
		int coins = App.User.SoftCurrency;
		Host.Tap("FreeCoinsButton");
		Engine.Run(1);
		Assert.Equal(coins + 500, App.User.SoftCurrency);
		Assert.Contains("rightButtonLabel: Watch one more", Host.Screen());
		Host.Tap("ButtonRight");
		Engine.Run(1);
		Assert.Equal(coins + 1000, App.User.SoftCurrency);
		Object.FindObjectOfType<WidgetFreeCoins>().Visible = false;
		Engine.Run(2);
		Assert.Null(GameObject.Find("FreeCoinsButton"));
	}

	[Fact]
	public void TheBriefingOffersTheVideoBonusOnceEveryMissionsIntervalAndPlaysItsVideo()
	{
		Start();
		App.GotoModeSelect(App.User.Regions[0]);
		Engine.Run(1);
		Host.Tap("Mission0_0");
		Assert.Contains("+50%", Host.Screen());
		Host.Tap("VideoBonusButton");
		Engine.Run(1);
		Assert.True(App.User.VideoRewardAvailable);
		// After the first offer, the bonus stays hidden while the next two missions are completed
		// and shows again on the third reopen. That makes i == 2 the only pass expecting
		// VideoBonus.
		for (int i = 0; i < 3; i++)
		{
			Host.Tap("CloseBriefingButton");
			App.User.HasCompletedMission = true;
			Host.Tap("Mission0_0");
			Assert.Equal(i == 2, GameObject.Find("VideoBonus") != null);
		}
	}

	[Fact]
	public void ASurveyIsPickedDownloadedShownRewardedAndLimitedPerDayUntilNoneIsLeft()
	{
		Serve(j =>
		{
			// The served survey group gets a second survey, survey02, cloned from the first, and a
			// limit of one survey per day.
			JToken group = j["BRIBEVELPickFu"]["Groups"][0], second = group["surveys"][0].DeepClone();
			second["id"] = "survey02";
			((JArray)group["surveys"]).Add(second);
			group["maxNumberOfSurveysPerDay"] = 1;
		});
		Start();
		int coins = App.User.SoftCurrency;
		for (int i = 0; i < 3; i++)
		{
			// Resetting the stored survey day before each pass lets the daily limit of one start
			// over, so the first two passes each show a survey. The third pass finds both already
			// shown and stops after the wait.
			PlayerPrefs.SetFloat("keyBRIBEVELPickFuSurveyDay", 0);
			Engine.Run(2.5f);
			if (i == 2) break;
			Assert.Equal("IcoSurvey", GameObject.Find("FreeCoins/spriteIcon").GetComponent<UISprite>().spriteName);
			Host.Tap("FreeCoinsButton");
			Assert.Contains("question: Which paint job", Host.Screen());
			Assert.IsNotType<Ads.BRIBEVELPickFu>(App.Ads.NextVideo);
			// Answering with picture A pays 500 coins and closing pays nothing, so both passes
			// expect coins + 500.
			Host.Tap(i == 0 ? "PictureAButton" : "CloseButton");
			Engine.Run(3.5f);
			Assert.Equal(coins + 500, App.User.SoftCurrency);
			Assert.Null(Object.FindObjectOfType<WidgetBRIBEVELPickFu>());
		}
		// With no survey left, the button falls back to a video worth 500 more. The checks after
		// it expect four requests under the survey path answered with 200, one logged answer
		// "red", a day counter of 1 and two ids in the shown list.
		Assert.IsNotType<Ads.BRIBEVELPickFu>(App.Ads.NextVideo);
		Host.Tap("FreeCoinsButton");
		Engine.Run(1);
		Assert.Equal(coins + 1000, App.User.SoftCurrency);
		Assert.Equal(4, Server.Requests.Count(r => r.Contains("/pickfu/") && r.EndsWith(" 200")));
		Assert.Equal("red", Logged("BRIBEVELPickFuAnswer").Single().Parameters["Answer"]);
		Assert.Equal(1, PlayerPrefs.GetInt("keyBRIBEVELPickFuSurveyCounterCurrentDay"));
		Assert.Equal(2, PlayerPrefs.GetString("keyBRIBEVELPickFuSurveysAlreadyShown").Split(',').Length);
	}

	[Fact]
	public void SurveysWithALocalPictureShowOncePerDayAndAGroupOutsideTheConfigIsNotReady()
	{
		Serve(j =>
		{
			// Both surveys here use a local picture for A and an empty remote one, and the group
			// allows one survey a day.
			JToken group = j["BRIBEVELPickFu"]["Groups"][0], survey = group["surveys"][0];
			survey["local_a"] = "PickFu/red";
			survey["remote_a"] = "";
			JToken second = survey.DeepClone();
			second["id"] = "survey02";
			((JArray)group["surveys"]).Add(second);
			group["maxNumberOfSurveysPerDay"] = 1;
		});
		Start();
		Engine.Run(1);
		var now = typeof(AppDateTime).GetField("_serverTime", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
		// The private server time is set to 06:00 and 09:00 of one day, then to 33 hours after
		// that day's start, which is 09:00 the next day. The survey provider is next at 6, not
		// again at 9 on the same day, and next again on the new day.
		foreach (int hour in new[] { 6, 9, 33 })
		{
			now.SetValue(null, new System.DateTime(2026, 12, 18).AddHours(hour));
			Engine.Run(2.5f);
			Assert.Equal(hour != 9, App.Ads.NextVideo is Ads.BRIBEVELPickFu);
			if (hour == 9) continue;
			Host.Tap("FreeCoinsButton");
			Assert.Contains("question: Which paint job", Host.Screen());
			Host.Tap("CloseButton");
		}
		// Putting the user into test group 1 through the private _abTestGroups dictionary makes
		// the survey provider report not ready.
		Get<System.Collections.Generic.Dictionary<ABTestManager.TestGroup, int>>(App.ABTestManager, "_abTestGroups")[ABTestManager.TestGroup.BRIBEVELPickFuTest] = 1;
		Assert.False(Object.FindObjectOfType<Ads.BRIBEVELPickFu>().IsReady());
	}
}
