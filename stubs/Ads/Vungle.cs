// Stand-in for the Vungle ad SDK: after init an ad is always available (none while one plays); playAd raises
// onAdStartedEvent, then onAdFinishedEvent with IsCompletedView a moment later
// (held while the app is paused through onPause).
// Written for this project from how the game's scripts call it.
using System;
using AdStandIns;

public static class Vungle
{
	public sealed class AdFinishedEventArgs
	{
		public bool IsCompletedView { get; internal set; }
	}

	public static event Action onAdStartedEvent;
	public static event Action<AdFinishedEventArgs> onAdFinishedEvent;

	static bool _initialized, _paused;
	static Ticket _play;

	public static void init(string androidAppId, string iosAppId, string windowsAppId)
	{
		_initialized = true;
		AdClock.Log("Vungle initialized");
	}

	public static bool isAdvertAvailable() { return _initialized && !AdClock.Busy(_play); }

	public static void onPause() { _paused = true; }

	public static void onResume() { _paused = false; }

	public static void playAd(bool incentivized, string user, int orientation)
	{
		if (!isAdvertAvailable())
		{
			AdClock.Log("Vungle ad not available");
			AdClock.Raise(() => onAdFinishedEvent?.Invoke(new AdFinishedEventArgs { IsCompletedView = false }));
			return;
		}
		AdClock.Log("Vungle video shown");
		_play = AdClock.After(AdClock.ShowTime, Finish);
		AdClock.Raise(() => onAdStartedEvent?.Invoke());
	}

	static void Finish()
	{
		if (_paused) { _play = AdClock.After(AdClock.LoadTime, Finish); return; }
		AdClock.Log("Vungle video finished");
		AdClock.Raise(() => onAdFinishedEvent?.Invoke(new AdFinishedEventArgs { IsCompletedView = true }));
	}
}
