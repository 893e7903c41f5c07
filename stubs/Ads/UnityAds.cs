// Stand-in for the Unity Ads ad SDK: after Initialize every zone is ready (none while an ad plays); Show plays
// the ad, pausing the game (timeScale 0) if asked, and a moment later calls resultCallback with Finished.
// Written for this project from how the game's scripts call it.
using System;
using AdStandIns;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Finished }

	public class ShowOptions
	{
		public bool pause { get; set; }
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		static bool _initialized;
		static Ticket _show;

		public static bool allowPrecache { get; set; }

		public static bool isSupported { get { return true; } }

		public static void Initialize(string appId, bool testMode)
		{
			_initialized = true;
			AdClock.Log("Unity Ads initialized");
		}

		public static bool isReady(string zoneId) { return _initialized && !AdClock.Busy(_show); }

		public static void Show(string zoneId, ShowOptions options)
		{
			Action<ShowResult> callback = options == null ? null : options.resultCallback;
			if (!isReady(zoneId))
			{
				AdClock.Log("Unity Ads not ready in zone " + zoneId);
				AdClock.Raise(() => callback?.Invoke(ShowResult.Failed));
				return;
			}
			bool pause = options != null && options.pause;
			float scale = Time.timeScale;
			if (pause) Time.timeScale = 0;
			AdClock.Log("Unity Ads video shown (zone " + zoneId + ")");
			_show = AdClock.After(AdClock.ShowTime, () =>
			{
				if (pause && Time.timeScale == 0) Time.timeScale = scale;
				AdClock.Log("Unity Ads video finished");
				AdClock.Raise(() => callback?.Invoke(ShowResult.Finished));
			});
		}
	}
}
