// Stand-in for the AdColony ad SDK: configured zones always have a video ready (none while one plays); a show
// raises OnVideoStarted, then OnVideoFinished and (rewarded) OnV4VCResult a moment later.
// Written for this project from how the game's scripts call it.
using System;
using System.Collections.Generic;
using AdStandIns;

public static class AdColony
{
	public static Action OnVideoStarted;
	public static Action<bool> OnVideoFinished;
	public static Action<bool, string, int> OnV4VCResult;

	static readonly HashSet<string> _zones = new HashSet<string>();
	static Ticket _play;

	public static void Configure(string appVersion, string appId, string[] zoneIds)
	{
		_zones.Clear();
		foreach (string z in zoneIds) _zones.Add(z);
		AdClock.Log("AdColony configured, zones: " + string.Join(", ", zoneIds));
	}

	public static bool IsVideoAvailable(string zoneId) { return !AdClock.Busy(_play) && zoneId != null && _zones.Contains(zoneId); }

	public static bool IsV4VCAvailable(string zoneId) { return IsVideoAvailable(zoneId); }

	public static void ShowVideoAd(string zoneId) { Play(zoneId, false); }

	public static void ShowV4VC(bool popup, string zoneId) { Play(zoneId, true); }

	static void Play(string zoneId, bool rewarded)
	{
		string kind = rewarded ? "rewarded video" : "video";
		if (!IsVideoAvailable(zoneId))
		{
			AdClock.Log("AdColony " + kind + " not available in zone " + zoneId);
			AdClock.Raise(() => OnVideoFinished?.Invoke(false));
			if (rewarded) AdClock.Raise(() => OnV4VCResult?.Invoke(false, string.Empty, 0));
			return;
		}
		AdClock.Log("AdColony " + kind + " shown (zone " + zoneId + ")");
		_play = AdClock.After(AdClock.ShowTime, () =>
		{
			AdClock.Log("AdColony " + kind + " finished");
			AdClock.Raise(() => OnVideoFinished?.Invoke(true));
			if (rewarded) AdClock.Raise(() => OnV4VCResult?.Invoke(true, string.Empty, 0));
		});
		AdClock.Raise(() => OnVideoStarted?.Invoke());
	}
}
