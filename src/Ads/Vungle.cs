/*
 * Wraps the Vungle SDK for plain and rewarded videos, initialising it in Start and forwarding app
 * pause and resume. A rewarded show stores the caller's callback, hooks the SDK's start and finish
 * events to AdsAnalytics and plays an ad. The finish handler reports whether the view was
 * completed and clears the callback so it fires once.
 */
using System;
using UnityEngine;

namespace Ads
{
	public class Vungle : Video
	{
        private static readonly String AppId = "YOUR_VUNGLE_APP_ID";
        /// <summary>
        /// Callback of the rewarded show in progress; cleared after the first finish event that
        /// finds it.
        /// </summary>
        private Action<bool> _completed;

		// Base
        protected override Config GetConfig()
        {
            return App.RemoteConfig.Get<Config>("Vungle") ?? Config.Default;
        }
   

        private void Start()
        {
            global::Vungle.init(AppId, AppId, String.Empty);
        }

        private void Update()
        {
        }

        private void OnDestroy()
        {
            global::Vungle.onAdFinishedEvent -= _adFinishedHandler;
        }

        public override void Show()
        {
            if (!GetConfig().Enabled)
            {
                return;
            }

            global::Vungle.playAd(false, String.Empty, 6);
        }

        public override bool SupportsIncentivized { get { return true; } }

        private void OnApplicationPause(bool pauseStatus)
        {
            // Forwards Unity's pause and resume of the app to the SDK.
            if(pauseStatus)
            {
                global::Vungle.onPause();
            }
            else
            {
                global::Vungle.onResume();
            }
        }

        public override bool IsIncentivizedReady()
        {
			Debug.Log("Verifica se tem video Vungle");
            return global::Vungle.isAdvertAvailable();
        }

       
        /// <summary>
        /// Static and built on first use, so every instance shares one start handler.
        /// </summary>
        private static Action _adStartedHandler;
        /// <summary>
        /// Built on first use, subscribed at most once and removed again in OnDestroy.
        /// </summary>
        private Action<global::Vungle.AdFinishedEventArgs> _adFinishedHandler;
        public override void ShowIncentivized(Action<bool> completed)
        {
			Debug.Log("Chama método de mostrar videos incentivados da vungle");
            // A disabled config returns without calling completed, so the caller gets no result.
            if (!GetConfig().Enabled)
            {
                return;
            }

			Debug.Log("Deveria mostrar videos incentivados aqui");
            _completed = completed;
            if(_adStartedHandler == null) _adStartedHandler = delegate
            {
                AdsAnalytics.TrackVideoAdEvent(AdsAnalytics.AdEventVideoEnum.AdEventVideoImpression, AdsAnalytics.kVideoProviderVungle);
            };
            
            global::Vungle.onAdStartedEvent -= _adStartedHandler;
            global::Vungle.onAdStartedEvent += _adStartedHandler;
            if(_adFinishedHandler == null) _adFinishedHandler = args =>
            {
                AdsAnalytics.TrackVideoAdEvent(AdsAnalytics.AdEventVideoEnum.AdEventVideoImpressionFinished, AdsAnalytics.kVideoProviderVungle);

                // The null check lets the callback run at most once; later finish events find it
                // cleared.
                if(_completed != null)
                {
                    _completed(args.IsCompletedView);
                    _completed = null;
                }
            };
            global::Vungle.onAdFinishedEvent -= _adFinishedHandler;
            global::Vungle.onAdFinishedEvent += _adFinishedHandler;
            // Uses the same playAd arguments as the plain Show.
            global::Vungle.playAd(false, String.Empty, 6);
        }

        public override bool IsReady()
        {
            return global::Vungle.isAdvertAvailable();
        }

    }
}
