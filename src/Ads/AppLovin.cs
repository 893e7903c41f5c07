/*
 * Wraps AppLovin interstitials behind the Interstitial base class and reports their lifecycle to
 * AdsAnalytics. The shared callback receiver raises events for both interstitials and videos. This
 * class therefore keeps the location from its latest call in _location and tags every interstitial
 * event with it.
 */
using System;
using UnityEngine;
using BRIBEVEL.Modules.AdsModule;


namespace Ads
{
	public class AppLovin : Interstitial
	{
		string _location = string.Empty;
		
		override
		protected Config GetConfig() => App.RemoteConfig.Get<Config>("AppLovin") ?? Config.Default;

		void Start()
		{
			//Init Call
			GetComponent<AppLovinInitializer>().Initialize();
			AppLovinCallbackReceiver.EventReceived += OnEvent;
		}

		void OnDestroy()
		{
			AppLovinCallbackReceiver.EventReceived -= OnEvent;
		}

		public override void Show(string location)
		{
			// Sets the receiver to interstitial mode first, so the native callbacks this show
			// triggers are read as interstitial events rather than video ones.
			AppLovinCallbackReceiver.OnShowInterstitial();
			bool isAvailable = global::AppLovin.HasPreloadedInterstitial ();

			if (isAvailable)
			{
				_location = location;

				// When no ad is preloaded, this call only starts a preload and shows nothing.
				AudioListener.pause = true;
				global::AppLovin.ShowInterstitial();
			}
			else
			{
				_location = String.Empty;
				global::AppLovin.PreloadInterstitial();
			}
		}

		public override bool IsReady(string location)
		{
			// Also overwrites _location, so later events are tagged with the last location queried
			// here.
			_location = location;
			return global::AppLovin.HasPreloadedInterstitial();
		}

		public override void Cache(string location)
		{
			_location = location;
			global::AppLovin.PreloadInterstitial();
			Debug.Log("AppLovin cache called");

			AdsAnalytics.TrackInterstitialAdEvent(AdsAnalytics.AdEventIntEnum.AdEventIntRequest, location, AdsAnalytics.kIntersticialProviderAppLovin);
		}

		private void OnEvent(AppLovinCallbackReceiver.AppLovinEventId ev)
		{
			switch (ev)
			{
				// Loaded events and all video events are ignored here.
				case AppLovinCallbackReceiver.AppLovinEventId.InterstitialFail:
					AdsAnalytics.TrackInterstitialAdEvent(AdsAnalytics.AdEventIntEnum.AdEventIntNotAvailable, _location, AdsAnalytics.kIntersticialProviderAppLovin);
					break;
				case AppLovinCallbackReceiver.AppLovinEventId.InterstitialView:
					AdsAnalytics.TrackInterstitialAdEvent(AdsAnalytics.AdEventIntEnum.AdEventIntImpression, _location, AdsAnalytics.kIntersticialProviderAppLovin);
					break;
				case AppLovinCallbackReceiver.AppLovinEventId.InterstitialClose:
					AdsAnalytics.TrackInterstitialAdEvent(AdsAnalytics.AdEventIntEnum.AdEventIntClosed, _location, AdsAnalytics.kIntersticialProviderAppLovin);
					break;
				case AppLovinCallbackReceiver.AppLovinEventId.InterstitialClick:
					AdsAnalytics.TrackInterstitialAdEvent(AdsAnalytics.AdEventIntEnum.AdEventIntClicked, _location, AdsAnalytics.kIntersticialProviderAppLovin);
					break;
			}
		}
	}
}
