// Stand-in for the AppLovin ad SDK: preloads an interstitial or loads a rewarded video a moment after asked
// (interstitials also by itself after init and after each show, as the SDK's auto-preload does); showing consumes it. Results are strings sent by SendMessage("onAppLovinEventReceived", ...) to the object
// named by SetUnityAdListener: LOADEDINTER/LOADEDREWARDED, DISPLAYEDINTER/DISPLAYEDREWARDED, REWARDAPPROVED,
// HIDDENINTER/HIDDENREWARDED. Written for this project from how the game's scripts call it.
using UnityEngine;
using AdStandIns;

public static class AppLovin
{
	const string Method = "onAppLovinEventReceived";
	static string _listener;
	static bool _interLoaded, _videoLoaded;
	static Ticket _interLoad, _videoLoad, _show;

	public static void InitializeSdk() { AdClock.Log("AppLovin initialized"); PreloadInterstitial(); }

	public static void SetUnityAdListener(string gameObjectName) { _listener = gameObjectName; }

	public static bool HasPreloadedInterstitial() { return _interLoaded; }

	public static void PreloadInterstitial()
	{
		if (_interLoaded || AdClock.Busy(_interLoad)) return;
		_interLoad = AdClock.After(AdClock.LoadTime, () => { _interLoaded = true; Send("LOADEDINTER"); });
	}

	public static void ShowInterstitial()
	{
		if (!_interLoaded || AdClock.Busy(_show)) { AdClock.Log("AppLovin interstitial not shown: none preloaded"); return; }
		_interLoaded = false;
		AdClock.Log("AppLovin interstitial shown");
		_show = AdClock.After(AdClock.ShowTime, () =>
		{
			AdClock.Log("AppLovin interstitial closed");
			Send("HIDDENINTER");
			PreloadInterstitial();
		});
		Send("DISPLAYEDINTER");
	}

	public static void LoadRewardedInterstitial()
	{
		if (_videoLoaded || AdClock.Busy(_videoLoad)) return;
		_videoLoad = AdClock.After(AdClock.LoadTime, () => { _videoLoaded = true; Send("LOADEDREWARDED"); });
	}

	public static void ShowRewardedInterstitial()
	{
		if (!_videoLoaded || AdClock.Busy(_show)) { AdClock.Log("AppLovin rewarded video not shown: none loaded"); return; }
		_videoLoaded = false;
		AdClock.Log("AppLovin rewarded video shown");
		_show = AdClock.After(AdClock.ShowTime, () =>
		{
			AdClock.Log("AppLovin rewarded video completed");
			Send("REWARDAPPROVED");
			Send("HIDDENREWARDED");
		});
		Send("DISPLAYEDREWARDED");
	}

	static void Send(string ev)
	{
		GameObject target = _listener == null ? null : GameObject.Find(_listener);
		if (target == null) { AdClock.Log("AppLovin event " + ev + " dropped: no listener object '" + _listener + "'"); return; }
		target.SendMessage(Method, ev, SendMessageOptions.DontRequireReceiver);
	}
}
