/*
 * Turns AppLovin's native string callbacks into AppLovinEventId values and broadcasts them through
 * the static EventReceived delegate. Generic events such as loaded, failed or displayed do not say
 * which ad type they belong to. They are classified by _lastShownInterstitial, which the ad
 * classes set through OnShowInterstitial and OnShowRewardedVideo before showing.
 */
using UnityEngine;
using System;


namespace BRIBEVEL.Modules.AdsModule
{
	// This class must be initialized by AppLovinInitializer
	public class AppLovinCallbackReceiver : MonoBehaviour
	{
		public enum AppLovinEventId
		{
			None = 0,

			InterstitialView,
			InterstitialClose,
			InterstitialLoaded,
			InterstitialFail,
			InterstitialClick,

			VideoRewarded,
			VideoOverquota,
			VideoRewardRejected,
			VideoRewardTimeout,
			VideoView,
			VideoClose,
			VideoLoaded,
			VideoFail,
			VideoClick
		}

		public static System.Action<AppLovinEventId> EventReceived;
		static bool _lastShownInterstitial;
		
		void Awake()
		{
			// The GameObject is renamed to the type name and that same name is registered as the
			// listener; DontDestroyOnLoad keeps the target alive across scene loads.
			name = GetType ().Name;
			DontDestroyOnLoad(gameObject);
			AppLovin.SetUnityAdListener(name);
		}

		public static void OnShowInterstitial()
		{
			_lastShownInterstitial = true;
		}

		public static void OnShowRewardedVideo()
		{
			_lastShownInterstitial = false;
		}

		// !!! Do not rename this function!!! It is needed to get signals from AppLovin native SDK
		void onAppLovinEventReceived(string ev)
		{
			Debug.Log ("app lovin callback: " + ev);
			
			// Keywords are tested in order and the first match wins; an unrecognised string is
			// still broadcast as None. For example, before any show the flag is false, so "LOADED"
			// becomes VideoLoaded.
			var id = AppLovinEventId.None;

			if (ev.Contains ("LOADED")) 
			{
				id = _lastShownInterstitial ? AppLovinEventId.InterstitialLoaded : AppLovinEventId.VideoLoaded;
			}
			else if(ev.Contains ("FAILED"))
			{
				id = _lastShownInterstitial ? AppLovinEventId.InterstitialFail : AppLovinEventId.VideoFail;
			}
			else if(ev.Contains ("DISPLAYED"))
			{
				id = _lastShownInterstitial ? AppLovinEventId.InterstitialView : AppLovinEventId.VideoView;
			}
			else if(ev.Contains ("HIDDEN"))
			{
				id = _lastShownInterstitial ? AppLovinEventId.InterstitialClose : AppLovinEventId.VideoClose;
			}
			else if(ev.Contains ("CLICKED"))
			{
				id = _lastShownInterstitial ? AppLovinEventId.InterstitialClick : AppLovinEventId.VideoClick;
			}
			else if(ev.Contains ("REWARDAPPROVED"))
			{
				id = AppLovinEventId.VideoRewarded;
			}
			else if(ev.Contains ("REWARDOVERQUOTA"))
			{
				id = AppLovinEventId.VideoOverquota;
			}
			else if(ev.Contains ("REWARDREJECTED"))
			{
				id = AppLovinEventId.VideoRewardRejected;
			}
			else if(ev.Contains ("REWARDTIMEOUT"))
			{
				id = AppLovinEventId.VideoRewardTimeout;
			}

			if( EventReceived != null ) {
				EventReceived(id);
			}
		}
	}
}
