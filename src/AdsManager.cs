using System;
using System.Linq;
using UnityEngine;

/// The game's ads, a component on App's object: it picks, among the interstitial and video providers on
/// that object and its children, the enabled and ready one with the highest priority.
public class AdsManager : MonoBehaviour
{
	class AdsConfig
	{
		public static readonly AdsConfig Default = new AdsConfig();

		public bool VideoEnabled = true;
		public float VideoBonusPercentage = 0.5f;
		public int MissionsIntervalForVideo = 2;
	}

	Ads.Interstitial[] _interstitials;
	Ads.Video[] _videos;

	AdsConfig GetConfig()
	{
		return App.RemoteConfig.Get<AdsConfig>("Ads") ?? AdsConfig.Default;
	}

	/// Share of a mission's reward added when the player watched a video.
	public float VideoBonusPercentage { get { return GetConfig().VideoBonusPercentage; } }

	/// Missions to complete between two offers of a rewarded video.
	public int nMissionsIntervalForVideo { get { return GetConfig().MissionsIntervalForVideo; } }

	public bool IsVideoEnabled { get { return GetConfig().VideoEnabled; } }

	void Awake()
	{
		_interstitials = GetComponentsInChildren<Ads.Interstitial>(true);
		_videos = GetComponentsInChildren<Ads.Video>(true);
	}

	/// Shows the best ready interstitial; when none is ready, the enabled ones are asked to load one.
	public bool ShowInterstitial(string location)
	{
		AdsAnalytics.TrackInterstitialAdEvent(AdsAnalytics.AdEventIntEnum.AdEventIntRequest, location, AdsAnalytics.kInterstitialProviderGlobal);
		Ads.Interstitial[] enabled = _interstitials.Where(i => i.Enabled).OrderByDescending(i => i.Priority).ToArray();
		Ads.Interstitial ready = enabled.FirstOrDefault(i => i.IsReady(location));
		if (ready == null)
		{
			AdsAnalytics.TrackInterstitialAdEvent(AdsAnalytics.AdEventIntEnum.AdEventIntNotAvailable, location, AdsAnalytics.kInterstitialProviderGlobal);
			foreach (Ads.Interstitial interstitial in enabled)
			{
				interstitial.Cache(location);
			}
			return false;
		}
		ready.Show(location);
		return true;
	}

	/// The rewarded video the next ShowVideo would play, or null.
	public Ads.Video NextVideo
	{
		get
		{
			return IsVideoEnabled ? _videos.Where(v => v.Enabled && v.SupportsIncentivized).OrderByDescending(v => v.Priority).FirstOrDefault(v => v.IsIncentivizedReady()) : null;
		}
	}

	/// Plays the best ready rewarded video; completed tells whether it was watched to the end.
	public bool ShowVideo(Action<bool> completed)
	{
		Ads.Video video = NextVideo;
		if (video == null)
		{
			return false;
		}
		video.ShowIncentivized(completed);
		return true;
	}
}
