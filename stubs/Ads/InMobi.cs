// Stand-in for the InMobi ad SDK (Android plugin): an interstitial loads a moment after loadInterstitial and raises
// onInterstitialLoadedEvent; showInterstitial consumes it, raises onShowInterstitialScreenEvent, then
// onDismissInterstitialScreenEvent a moment later. Written for this project from how the game's scripts call it.
using System;
using System.Collections.Generic;
using AdStandIns;

public static class InMobiAndroid
{
	static readonly HashSet<string> _loaded = new HashSet<string>();
	static readonly Dictionary<string, Ticket> _loading = new Dictionary<string, Ticket>();
	static Ticket _show;

	public static void init(string appId, Dictionary<string, string> settings) { AdClock.Log("InMobi initialized"); }

	public static void loadInterstitial(long placementId, string key, string keywords, Dictionary<string, string> extras)
	{
		Ticket t;
		if (_loading.TryGetValue(key, out t) && AdClock.Busy(t)) return;
		_loading[key] = AdClock.After(AdClock.LoadTime, () =>
		{
			_loaded.Add(key);
			AdClock.Raise(InMobiAndroidManager.RaiseLoaded);
		});
	}

	public static bool getInterstitialState(string key) { return _loaded.Contains(key); }

	public static void showInterstitial(string key)
	{
		if (AdClock.Busy(_show) || !_loaded.Remove(key)) { AdClock.Log("InMobi interstitial '" + key + "' not shown: not loaded"); return; }
		AdClock.Log("InMobi interstitial shown");
		_show = AdClock.After(AdClock.ShowTime, () =>
		{
			AdClock.Log("InMobi interstitial dismissed");
			AdClock.Raise(InMobiAndroidManager.RaiseDismissed);
		});
		AdClock.Raise(InMobiAndroidManager.RaiseShown);
	}
}

public static class InMobiAndroidManager
{
	public static event Action onInterstitialLoadedEvent;
	public static event Action onShowInterstitialScreenEvent;
	public static event Action onDismissInterstitialScreenEvent;
	public static event Action<Dictionary<string, object>> onInterstitialInteractionEvent;

	internal static void RaiseLoaded() { onInterstitialLoadedEvent?.Invoke(); }
	internal static void RaiseShown() { onShowInterstitialScreenEvent?.Invoke(); }
	internal static void RaiseDismissed() { onDismissInterstitialScreenEvent?.Invoke(); }
}
