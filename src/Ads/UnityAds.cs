/*
 * Wraps Unity Ads, with plain videos in one zone and rewarded videos in another, and initialises
 * the SDK in Start. Both show paths do nothing while the remote UnityAds config is disabled.
 * Rewarded results go to the caller's callback and are tracked in AdsAnalytics.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

namespace Ads
{
    public class UnityAds : Video
    {
        private static readonly String AppId = "YOUR_UNITY_ADS_GAME_ID";
        private static readonly String DefaultZone = "defaultVideoAndPictureZone";
        private static readonly String IncentivizedZone = "rewardedVideoZone";
        private Action<bool> _completed;

        // Base
        protected override Config GetConfig()
        {
            return App.RemoteConfig.Get<Config>("UnityAds") ?? Config.Default;
        }


        private void Start()
        {
            // The false argument turns off test mode.
            Advertisement.Initialize(UnityAds.AppId, false);
            Advertisement.allowPrecache = true;
        }

        private void Update()
        {
        }

        private void OnDestroy()
        {
        }

        public override void Show()
        {
            if (!GetConfig().Enabled)
            {
                return;
            }

            ShowOptions options = new ShowOptions();
            // Asks the SDK to pause the game while the ad plays.
            options.pause = true;
            Advertisement.Show(DefaultZone, options);
        }

        public override bool SupportsIncentivized { get { return Advertisement.isSupported; } }
      
        public override void ShowIncentivized(Action<bool> completed)
        {
            if (!GetConfig().Enabled)
            {
                return;
            }

            ShowOptions options = new ShowOptions();
            options.pause = true;
            options.resultCallback = result =>
            {
                // The reward is granted only for Finished; Skipped and Failed report false, and
                // the finished event is tracked after the callback has run.
                completed(result == ShowResult.Finished);

                if(result == ShowResult.Finished)
                {
                    AdsAnalytics.TrackVideoAdEvent(AdsAnalytics.AdEventVideoEnum.AdEventVideoImpressionFinished, AdsAnalytics.kVideoProviderUnity);
                }
            };

            Advertisement.Show(IncentivizedZone, options);
            // The impression is tracked as soon as the show is requested, before its result is
            // known.
            AdsAnalytics.TrackVideoAdEvent(AdsAnalytics.AdEventVideoEnum.AdEventVideoImpression, AdsAnalytics.kVideoProviderUnity);
        }

        public override bool IsReady()
        {
            // Readiness is checked per zone, so plain and rewarded ads can differ.
            return Advertisement.isReady(DefaultZone);
        }

        public override bool IsIncentivizedReady()
        {
            return Advertisement.isReady(IncentivizedZone);
        }
    }
}
