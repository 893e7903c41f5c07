using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// Ads: interstitials and rewarded videos by the remote config's providers, free coins, the video bonus and the survey.
public class AdsTests : ServerTest
{
	static string[] AdEvents() { return Logged("ad:").Select(e => e.Id).ToArray(); }

	[Fact]
	public void AnInterstitialShowsThroughTheEnabledProviderOfHighestPriorityAndItsEventsReachAnalytics()
	{
		Serve();
		Start();
		Engine.Run(1);
		Assert.True(App.Ads.ShowInterstitial("MissionSelect"));
		Engine.Run(1);
		Assert.Equal(new[] { "ad:i:any:r", "ad:i:al:i", "ad:i:al:d" }, AdEvents());
		Assert.Equal("MissionSelect", Logged("ad:i:al:i").Single().Parameters["ad_location"]);
	}

	[Fact]
	public void DisabledProvidersAreSkippedAndWithNoneEnabledNothingShows()
	{
		Serve(j => { foreach (string p in new[] { "AppLovin", "BRIBEVELPickFu", "UnityAds", "AdColony", "AppLovinVideo" }) j[p]["Enabled"] = false; });
		Start();
		Engine.Run(1);
		Assert.True(App.Ads.ShowInterstitial("Home"));
		bool watched = false;
		Assert.True(App.Ads.ShowVideo(w => watched = w));
		Engine.Run(1);
		Assert.True(watched);
		Assert.Equal(new[] { "ad:i:any:r", "ad:v:vu:i", "ad:v:vu:v" }, AdEvents());
		Serve(j => j["InMobi"]["Enabled"] = j["AppLovin"]["Enabled"] = false);
		Restart();
		Engine.Run(1);
		Assert.False(App.Ads.ShowInterstitial("Home"));
		Assert.Equal("ad:i:any:f", AdEvents().Last());
	}

	[Fact]
	public void FreeCoinsPlayAVideoAddTheCoinsAndOfferOneMore()
	{
		Serve(j => j["BRIBEVELPickFu"]["Enabled"] = false);
		Start();
		int coins = App.User.SoftCurrency;
		Host.Tap("FreeCoinsButton");
		Engine.Run(1);
		// The first commit's WidgetFreeCoins sets the reward to 1000 over the config group's value.
		Assert.Equal(coins + 1000, App.User.SoftCurrency);
		Assert.Contains("rightButtonLabel: Watch one more", Host.Screen());
		Host.Tap("ButtonRight");
		Engine.Run(1);
		Assert.Equal(coins + 2000, App.User.SoftCurrency);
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
			JToken group = j["BRIBEVELPickFu"]["Groups"][0], second = group["surveys"][0].DeepClone();
			second["id"] = "survey02";
			((JArray)group["surveys"]).Add(second);
			group["maxNumberOfSurveysPerDay"] = 1;
		});
		Start();
		int coins = App.User.SoftCurrency;
		for (int i = 0; i < 3; i++)
		{
			PlayerPrefs.SetFloat("keyBRIBEVELPickFuSurveyDay", 0);
			Engine.Run(2.5f);
			if (i == 2) break;
			Assert.Equal("IcoSurvey", GameObject.Find("FreeCoins/spriteIcon").GetComponent<UISprite>().spriteName);
			Host.Tap("FreeCoinsButton");
			Assert.Contains("question: Which paint job", Host.Screen());
			Assert.IsNotType<Ads.BRIBEVELPickFu>(App.Ads.NextVideo);
			Host.Tap(i == 0 ? "PictureAButton" : "CloseButton");
			Engine.Run(3.5f);
			Assert.Equal(coins + 1000, App.User.SoftCurrency);
			Assert.Null(Object.FindObjectOfType<WidgetBRIBEVELPickFu>());
		}
		Assert.IsNotType<Ads.BRIBEVELPickFu>(App.Ads.NextVideo);
		Host.Tap("FreeCoinsButton");
		Engine.Run(1);
		Assert.Equal(coins + 2000, App.User.SoftCurrency);
		Assert.Equal(4, Server.Requests.Count(r => r.Contains("/pickfu/") && r.EndsWith(" 200")));
		Assert.Equal("red", Logged("BRIBEVELPickFuAnswer").Single().Parameters["Answer"]);
		Assert.Equal(1, PlayerPrefs.GetInt("keyBRIBEVELPickFuSurveyCounterCurrentDay"));
		Assert.Equal(2, PlayerPrefs.GetString("keyBRIBEVELPickFuSurveysAlreadyShown").Split(',').Length);
	}
}
