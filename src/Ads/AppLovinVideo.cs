/*
 * Wraps AppLovin rewarded video behind the Video base class. Readiness comes from _hasVideoLoaded,
 * which the receiver's VideoLoaded event sets and ShowIncentivized clears. The reward outcome
 * reaches the caller through the callback stored by ShowIncentivized. Start initializes the SDK
 * and receiver before requesting the first load.
 */
using System;
using UnityEngine;
using BRIBEVEL.Modules.AdsModule;

namespace Ads
{
	public class AppLovinVideo : Video
	{
		System.Action<bool> _completed;
		bool _hasVideoLoaded;
		
		override
		protected Config GetConfig() => App.RemoteConfig.Get<Config>("AppLovinVideo") ?? Config.Default;

		bool IsEnabled => GetConfig().Enabled;

		void Start()
		{
			GetComponent<AppLovinInitializer>().Initialize();
			AppLovinCallbackReceiver.EventReceived += OnEvent;
			// Unless an interstitial has been shown since, this load's LOADED callback arrives as
			// VideoLoaded, because the receiver's mode flag starts false.
			Cache();
		}

		void OnDestroy()
		{
			AppLovinCallbackReceiver.EventReceived -= OnEvent;
		}

		public override bool SupportsIncentivized => true;

		public override void Show()
		{
		}

		public override bool IsReady()
		{
			return InternalIsReady();
		}

		public void OnEvent(AppLovinCallbackReceiver.AppLovinEventId ev)
		{
			// Reward outcomes finish the pending show, and the analytics switch below handles a
			// separate set of events, so each event takes at most one path.
			if (ev == AppLovinCallbackReceiver.AppLovinEventId.VideoRewarded)
			{
				OnVideoCompleted(true);
			}
			else if (ev == AppLovinCallbackReceiver.AppLovinEventId.VideoOverquota || ev == AppLovinCallbackReceiver.AppLovinEventId.VideoRewardRejected || ev == AppLovinCallbackReceiver.AppLovinEventId.VideoRewardTimeout)
			{
				OnVideoCompleted(false);
			}
			else if (ev == AppLovinCallbackReceiver.AppLovinEventId.VideoLoaded)
			{
				_hasVideoLoaded = true;
				
			}
			switch (ev)
			{
				case AppLovinCallbackReceiver.AppLovinEventId.VideoFail:
					AdsAnalytics.TrackVideoAdEvent(AdsAnalytics.AdEventVideoEnum.AdEventVideoNotAvailable, AdsAnalytics.kVideoProviderAppLovin);
					break;
				case AppLovinCallbackReceiver.AppLovinEventId.VideoView:
					AdsAnalytics.TrackVideoAdEvent(AdsAnalytics.AdEventVideoEnum.AdEventVideoImpression, AdsAnalytics.kVideoProviderAppLovin);
					break;
				case AppLovinCallbackReceiver.AppLovinEventId.VideoClose:
					AdsAnalytics.TrackVideoAdEvent(AdsAnalytics.AdEventVideoEnum.AdEventVideoClosed, AdsAnalytics.kVideoProviderAppLovin);
					break;
				case AppLovinCallbackReceiver.AppLovinEventId.VideoClick:
					AdsAnalytics.TrackVideoAdEvent(AdsAnalytics.AdEventVideoEnum.AdEventVideoClicked, AdsAnalytics.kVideoProviderAppLovin);
					break;
			}
		}

		/// <summary>
		/// Clears the callback after invoking it, so the caller hears at most one result per show.
		/// </summary>
		public void OnVideoCompleted(bool success)
		{
			if (_completed != null)
			{
				_completed(success);
			}
			_completed = null;
		}

		public override void ShowIncentivized(Action<bool> completed)
		{
			AppLovinCallbackReceiver.OnShowRewardedVideo();
			_completed = completed;
			// Cleared so IsReady reports false until a new VideoLoaded event arrives.
			_hasVideoLoaded = false;
			global::AppLovin.ShowRewardedInterstitial();
		}

		public override bool IsIncentivizedReady()
		{
			return InternalIsReady();
		}

		void Cache()
		{
			if (!GetConfig().Enabled)
				return;

			global::AppLovin.LoadRewardedInterstitial();
		}

		private bool InternalIsReady()
		{
			// A disabled remote config makes the video never ready, whatever has loaded.
			if (!GetConfig().Enabled)
				return false;

			return _hasVideoLoaded;
		}
	}
}
