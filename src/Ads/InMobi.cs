/*
 * Drives one InMobi interstitial on Android. Start initialises the SDK, requests a first ad,
 * subscribes to the SDK manager's events and picks a slot id from screen size and orientation.
 * Show plays a loaded ad. If no ad is ready, it marks a show as pending and requests one, and the
 * loaded-event handler then plays it. Every dismissal requests the next ad, so the cache refills
 * after each show. Each SDK event is forwarded to AdsAnalytics with the location stored by the
 * last Show or load request.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ads
{
	public class InMobi : Interstitial
	{
		/// <summary>
		/// Key under which the ad is loaded, shown and queried, so every SDK call here must use
		/// this same key.
		/// </summary>
		private const string m_interstitialKey = "interstitial1";

		private static readonly string AppId = "YOUR_INMOBI_APP_ID";
		
		/// <summary>
		/// Set when Show finds no ad ready; the next loaded event clears it and shows the ad.
		/// </summary>
		private bool _showPending;
		private int _slotId = -1;
		/// <summary>
		/// Location tagged on close, impression and click events; it is set by each Show.
		/// </summary>
		private string _showingLocation = string.Empty;
		private string _loadingLocation = string.Empty;
		
		string _accountId = "YOUR_INMOBI_ACCOUNT_ID";
		long _placementId = 1434568139746;
		string _interstitialPlacement = string.Empty;
		
		private class ConfigInMobi : Config
		{
			public static readonly ConfigInMobi DefaultInMobi = new ConfigInMobi();
			public bool AutoSetSlotId;
		}
		
		private ConfigInMobi GetConfigInMobi()
		{
			// Falls back to the shared default instance when remote config has no InMobi entry, so
			// callers never get null.
			return App.RemoteConfig.Get<ConfigInMobi>("InMobi") ?? ConfigInMobi.DefaultInMobi;
		}

		protected override Config GetConfig()
		{
			return GetConfigInMobi();
		}


		private float GetScreenSizeInches()
		{
			// An unknown dpi of 0 is treated as 160. Example: 1080x1920 at 440 dpi gives 2.45 by
			// 4.36 inches, a diagonal of about 5.0, which is under the 6-inch cutoff.
			float dpi = (Screen.dpi == 0) ? 160f : Screen.dpi;
			float sw = Screen.width / dpi;
			float sh = Screen.height / dpi;

			return Mathf.Sqrt((sw*sw) + (sh*sh));
		}

		private void Start()
		{
			InMobiAndroid.init(AppId, new Dictionary<string, string>());
			Load();
			
			// Handlers are removed again in OnDestroy, so a destroyed component gets no more SDK
			// callbacks.
			InMobiAndroidManager.onDismissInterstitialScreenEvent += OnDidDismissInterstitialEvent;
			InMobiAndroidManager.onInterstitialLoadedEvent += OnInterstitialLoadedEvent;
			InMobiAndroidManager.onShowInterstitialScreenEvent += OnShowInterstitialScreenEvent;
			InMobiAndroidManager.onInterstitialInteractionEvent += OnInterstitialInteractionEvent;

			var isBigScreen = GetScreenSizeInches() >= 6f/*In*/;
			// Only the four listed orientations set a slot; any other value leaves _slotId at -1.
			switch (Screen.orientation)
			{
				case ScreenOrientation.LandscapeLeft:
				case ScreenOrientation.LandscapeRight:
					_slotId = isBigScreen ? 33 : 32;
					break;
				case ScreenOrientation.Portrait:
				case ScreenOrientation.PortraitUpsideDown:
					_slotId = isBigScreen ? 16 : 14;
					break;
			}
		}

		private void OnDestroy()
		{
			InMobiAndroidManager.onDismissInterstitialScreenEvent -= OnDidDismissInterstitialEvent;
			InMobiAndroidManager.onInterstitialLoadedEvent -= OnInterstitialLoadedEvent;
			InMobiAndroidManager.onShowInterstitialScreenEvent -= OnShowInterstitialScreenEvent;
			InMobiAndroidManager.onInterstitialInteractionEvent -= OnInterstitialInteractionEvent;
		}
		
		private void Load()
		{
			InMobiAndroid.loadInterstitial(_placementId, m_interstitialKey, string.Empty, new Dictionary<string, string>());
		}

		private void OnDidDismissInterstitialEvent()
		{
			// Requests the next ad right away so a later Show can find one ready.
			Load();
			AdsAnalytics.TrackInterstitialAdEvent(AdsAnalytics.AdEventIntEnum.AdEventIntClosed, _showingLocation, AdsAnalytics.kIntersticialProviderInMobi);			
		}

		private void OnInterstitialLoadedEvent()
		{
			if (_showPending) 
			{
				_showPending = false;
				InMobiAndroid.showInterstitial(m_interstitialKey);
			}
			// The loaded event is tracked as a request, tagged with the location of the Cache or
			// pending Show that asked for it.
			AdsAnalytics.TrackInterstitialAdEvent(AdsAnalytics.AdEventIntEnum.AdEventIntRequest, _loadingLocation, AdsAnalytics.kIntersticialProviderInMobi);
		}

		private void OnShowInterstitialScreenEvent()
		{
			AdsAnalytics.TrackInterstitialAdEvent(AdsAnalytics.AdEventIntEnum.AdEventIntImpression, _showingLocation,
		                                      AdsAnalytics.kIntersticialProviderInMobi);			
		}

		private void OnInterstitialInteractionEvent(Dictionary<string, object> parameters)
		{
			AdsAnalytics.TrackInterstitialAdEvent(AdsAnalytics.AdEventIntEnum.AdEventIntClicked, _showingLocation,
		                                      AdsAnalytics.kIntersticialProviderInMobi);
		}

		public override void Show(string location)
		{
			// Location is not used; readiness is per interstitial key, not per location.
			if (IsReady(location))
			{
				_showingLocation = location;
				InMobiAndroid.showInterstitial(m_interstitialKey);
			}
			else
			{
				_showPending = true;
				_showingLocation = location;
				_loadingLocation = location;
				Load();
			}
		}

		public override bool IsReady(string location)
		{
			return InMobiAndroid.getInterstitialState(m_interstitialKey);
		}

		public override void Cache(string location)
		{
			if (!InMobiAndroid.getInterstitialState(m_interstitialKey))
			{
				_loadingLocation = location;
				Load();
			}
		}
	}
}
