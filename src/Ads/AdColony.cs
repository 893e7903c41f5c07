/*
 * Wraps AdColony plain and rewarded video behind the Video base class, always using the free zone.
 * Start configures the SDK and installs static callbacks. Those callbacks pause and resume music,
 * report impressions and closes to AdsAnalytics, and deliver the reward result to the caller
 * stored by ShowIncentivized.
 */
using System;
using UnityEngine;


namespace Ads
{
	public class AdColony : Video
	{
		private Action<bool> _completed;
		private string ZoneId;
		private static readonly string AppId = "YOUR_ADCOLONY_APP_ID";
		private static readonly string FreeZoneId = "YOUR_ADCOLONY_FREE_ZONE_ID";
		private static readonly string PayingZoneId = "YOUR_ADCOLONY_PAYING_ZONE_ID";
		
		override
		protected Config GetConfig() => App.RemoteConfig.Get<Config>("AdColony") ?? Config.Default;
		
		void SetZoneId()
		{
			ZoneId = FreeZoneId;	
		}
		
		// Use this for initialization
		void Start()
		{
			global::AdColony.Configure("1.0", AppId, new string[] { FreeZoneId });
			
			// Runs after Configure; Show and the readiness checks all use ZoneId.
			SetZoneId();
			global::AdColony.OnVideoStarted = OnVideoStarted;
			global::AdColony.OnVideoFinished = OnVideoFinished;
			global::AdColony.OnV4VCResult = OnV4VCResult;	
		}
		
		void OnDestroy()
		{
			global::AdColony.OnVideoStarted = null;
			global::AdColony.OnVideoFinished = null;
			global::AdColony.OnV4VCResult = null;
		}

		override
		public void Show()
		{
			if (!GetConfig().Enabled) 
				return;

			global::AdColony.ShowVideoAd(ZoneId);			
		}

		override
		public bool IsReady()
		{
			return global::AdColony.IsVideoAvailable(ZoneId);
		}

		override
		public bool SupportsIncentivized => true;

		override
		public void ShowIncentivized(Action<bool> completed)
		{
			// When disabled, the completed callback is neither stored nor called, so the caller
			// gets no result.
			if (!GetConfig().Enabled) 
				return;

			_completed = completed;
			global::AdColony.ShowV4VC(false, ZoneId);
		}			

		override
		public bool IsIncentivizedReady()
		{
			return global::AdColony.IsV4VCAvailable(ZoneId);
		}
		
		
		void OnVideoStarted()
		{
			AdsAnalytics.TrackVideoAdEvent(AdsAnalytics.AdEventVideoEnum.AdEventVideoImpression, AdsAnalytics.kVideoProviderAdColony);
			Framework.Music.Pause = true;
		}
		
		void OnVideoFinished(bool ad_shown)
		{
			Framework.Music.Pause = false;
			
			// Closes are reported only when an ad actually played; music resumes either way.
			if (ad_shown)
			{
				AdsAnalytics.TrackVideoAdEvent(AdsAnalytics.AdEventVideoEnum.AdEventVideoClosed, AdsAnalytics.kVideoProviderAdColony);
			}
		}
		
		void OnV4VCResult(bool success, string name, int amount)
		{
			if (success) 
			{
				AdsAnalytics.TrackVideoAdEvent(AdsAnalytics.AdEventVideoEnum.AdEventVideoClosed, AdsAnalytics.kVideoProviderAdColony);
			}
			// Invoked once and cleared, so a repeat result with no pending show is ignored.
			if ( _completed != null )
			{
				_completed(success);
				_completed = null;
			}
		}
	}
}
