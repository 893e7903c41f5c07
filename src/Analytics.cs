/*
 * Turns game, store, ad, social and notification actions into named analytics events that go out
 * through the logger built by CreateLogger. Most public static methods take a parameter dictionary
 * from Instance.BaseDictionary, add their own keys and pass it with an event name to
 * Instance.Logger.LogEvent. The three ad trackers build their own dictionary instead. Several
 * methods also call LogSingleTimeEvent with a second key, usually prefixed OneTime_. Level-related
 * events share the private LevelDesc helpers, which reduce mission data to a short region, type
 * and number code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Framework;

public class Analytics : AnalyticsBase<Analytics> {
	/// <summary>
	/// Passed to FacebookLoginFailed, which sends the member name through ToString as the Reason
	/// parameter.
	/// </summary>
	public enum FacebookLoginFailReason {
		Error,
		Cancelled,
		PermissionDenied,
	}

	protected override string RequestApiKey() {
		return "YOUR_ANALYTICS_API_KEY";
	}

	/// <summary>
	/// Every LogEvent, PurchaseItemWithValue and IsSmart call below goes through the logger this
	/// method returns.
	/// </summary>
	protected override IAnalyticsLogger CreateLogger() {
		return new TopazAndroidAnalyticsLogger();
	}

	/// <summary>
	/// Returns a new empty dictionary on each call, so events start with no shared keys from this
	/// class.
	/// </summary>
	protected override Dictionary<string, object> CreateBaseDictionary() {
		return new Dictionary<string, object>();
	}

	/// <summary>
	/// Falls back to "0" when no build info is present, so the version is never null.
	/// </summary>
	protected override string RequestAppVersion() {
		return App.BuildInfo == null ? "0" : App.BuildInfo.BuildNumber;
	}

	/// <summary>
	/// Sends fixed values, order 1 and push_exp_id 0, with the acceptance event.
	/// </summary>
	public static void RemoteNotificationsAccepted() {
		Dictionary<string, object> p = Instance.BaseDictionary;
		p.Add("order", 1);
		p.Add("push_exp_id", 0);
		Instance.Logger.LogEvent("ApplePopupPush:Yes", p, false);
	}

	public static void RemoteNotificationsRegistrationError(string error) {
		Dictionary<string, object> p = Instance.BaseDictionary;
		p.Add("Error", error);
		Instance.Logger.LogEvent("RemoteNotificationsRegistrationError", p, false);
	}

	public static void RemoteNotificationTokenSent() {
		Instance.Logger.LogEvent("RemoteNotificationTokenSent", false);
	}

	public static void RemoteNotificationReceived(IDictionary userInfo) {
		Dictionary<string, object> p = Instance.BaseDictionary;
		// A null userInfo adds no Id key at all. A dictionary without an "id" entry records "None"
		// instead.
		if (userInfo != null)
			p.Add("Id", !userInfo.Contains("id") ? "None" : userInfo["id"]);
		Instance.Logger.LogEvent("RemoteNotificationReceived", p, false);
	}

	public static void ShowLikeGamePopup() {
		Instance.Logger.LogEvent("LikeGamePopup:Show", false);
	}

	public static void LikeGameYesSelected() {
		Instance.Logger.LogEvent("LikeGamePopup:YES", false);
	}

	public static void LikeGameNoSelected() {
		Instance.Logger.LogEvent("LikeGamePopup:NO", false);
	}

	public static void ShowReviewPopup() {
		Instance.Logger.LogEvent("RatingPopup:Show", false);
	}

	public static void ReviewAppSelected() {
		Instance.Logger.LogEvent("RatingPopup:YES", false);
	}

	public static void CancelReviewSelected() {
		Instance.Logger.LogEvent("RatingPopup:NO", false);
	}

	public static void ChurnDisplay(Churn.UserInfo userInfo) {
		Dictionary<string, object> p = Instance.BaseDictionary;
		p.Add("fiu", userInfo.fiu);
		p.Add("segment", userInfo.segment);
		Instance.Logger.LogEvent("Churn_Display", p, false);
	}

	/// <summary>
	/// The three cross-promo methods send the same five keys, with incent always "none", and differ
	/// only in the event name. Keep them matching when a key changes.
	/// </summary>
	public static void CrossPromoDisplay(CrossPromo.Campaign campaign) {
		Dictionary<string, object> p = Instance.BaseDictionary;
		p.Add("order", campaign.relevance);
		p.Add("type", campaign.type);
		p.Add("incent", "none");
		p.Add("creative", campaign.image);
		p.Add("bundle", campaign.bundle);
		Instance.Logger.LogEvent("CP_Display", p, false);
	}

	public static void CrossPromoAccept(CrossPromo.Campaign campaign) {
		Dictionary<string, object> p = Instance.BaseDictionary;
		p.Add("order", campaign.relevance);
		p.Add("type", campaign.type);
		p.Add("incent", "none");
		p.Add("creative", campaign.image);
		p.Add("bundle", campaign.bundle);
		Instance.Logger.LogEvent("CP_Accept", p, false);
	}

	public static void CrossPromoDismiss(CrossPromo.Campaign campaign) {
		Dictionary<string, object> p = Instance.BaseDictionary;
		p.Add("order", campaign.relevance);
		p.Add("type", campaign.type);
		p.Add("incent", "none");
		p.Add("creative", campaign.image);
		p.Add("bundle", campaign.bundle);
		Instance.Logger.LogEvent("CP_Dismiss", p, false);
	}

	public static void StartFreeFlight(float totalFlightTime, int collectedBalloons) {
		Dictionary<string, object> p = Instance.BaseDictionary;
		p.Add("TotalFlightTime", totalFlightTime);
		p.Add("CollectedBalloons", collectedBalloons);
		Instance.Logger.LogEvent("StartFreeFlight", p, false);
		// The same parameters are logged on every call and also handed to the single-time path
		// under a OneTime_ key.
		Instance.LogSingleTimeEvent("StartFreeFlight", "OneTime_StartFreeFlight", p);
	}

	public static void ExitFreeFlight() {
		Instance.Logger.LogEvent("ExitFreeFlight", false);
	}

	public static void CrashedFreeFlight() {
		Instance.Logger.LogEvent("CrashedFreeFlight", false);
	}

	public static void StarMissionFreeFlight(FreeFlightObjective objective) {
		Dictionary<string, object> p = Instance.BaseDictionary;
		p.Add("ObjectiveType", objective.ToString());
		Instance.Logger.LogEvent("StarMissionFreeFlight", p, false);
	}

	/// <summary>
	/// Copies each string pair into the base parameters. A null dictionary throws in the foreach,
	/// and a key that is already present makes Dictionary.Add throw.
	/// </summary>
	public static void LogEvent(string eventId, Dictionary<string, string> parameters) {
		Dictionary<string, object> p = Instance.BaseDictionary;
		foreach (KeyValuePair<string, string> pair in parameters) {
			p.Add(pair.Key, pair.Value);
		}

		Instance.Logger.LogEvent(eventId, p, false);
	}

	public static void LogFreeCoinsTap(string buttonLocal) {
		Dictionary<string, object> p = Instance.BaseDictionary;
		p.Add("buttonLocal", buttonLocal);
		Instance.Logger.LogEvent("ButtonFreeCoins", p, false);
	}

	public static void CompleteMissionFreeFlight(FreeFlightObjective objective, float timeSeconds) {
		Dictionary<string, object> p = Instance.BaseDictionary;
		p.Add("ObjectiveType", objective.ToString());
		p.Add("TimeToComplete", timeSeconds);
		Instance.Logger.LogEvent("CompleteMissionFreeFlight", p, false);
	}

	public static void RespawnAirplaneFreeFlight(FreeFlightObjective objective) {
		Dictionary<string, object> p = Instance.BaseDictionary;
		// A null objective is recorded as "None" rather than being dereferenced.
		p.Add("ActiveObjective", objective == null ? "None" : objective.ToString());
		Instance.Logger.LogEvent("RespawnAirplaneFreeFlight", p, false);
	}

	public static void PurchaseMissionFailOffer(StoreItem storeItem) {
		Dictionary<string, object> p = Instance.BaseDictionary;
		// Reads the selected airplane and item names directly, so App.User.SelectedAirplane and
		// storeItem.Item must both be set.
		p.Add("CurrentAirplane", App.User.SelectedAirplane.Name);
		p.Add("PurchasedAirplane", storeItem.Item.Name);
		p.Add("LevelDesc", CurrentLevelDesc());
		Instance.Logger.LogEvent("PurchaseMissionFailOffer", p, false);
	}

	public static void OneTimeOfferDisplayed(StoreItem storeItem) {
		Dictionary<string, object> p = Instance.BaseDictionary;
		p.Add("CurrentAirplane", App.User.SelectedAirplane.Name);
		p.Add("OfferedAirplane", storeItem.Item.Name);
		p.Add("LevelDesc", CurrentLevelDesc());
		p.Add("LastLevelDesc", LastLevelDesc());
		Instance.Logger.LogEvent("OneTimeOfferDisplayed", p, false);
	}

	public static void PurchaseOneTimeOffer(StoreItem storeItem) {
		Dictionary<string, object> p = Instance.BaseDictionary;
		p.Add("CurrentAirplane", App.User.SelectedAirplane.Name);
		p.Add("PurchasedAirplane", storeItem.Item.Name);
		p.Add("LevelDesc", CurrentLevelDesc());
		p.Add("LastLevelDesc", LastLevelDesc());
		Instance.Logger.LogEvent("PurchaseOneTimeOffer", p, false);
	}

	public static void AirportLandFreeFlight(MissionSpot missionSpot) {
		Dictionary<string, object> p = Instance.BaseDictionary;
		p.Add("Airport", missionSpot.SpotName);
		Instance.Logger.LogEvent("AirportLandFreeFlight", p, false);
	}

	public static void StartLevel(LevelData level) {
		int nLevel = level.Number;
		int nRegion = level.Region.Number;
		// Region 2, level 7 gives "2_7", so the events become StartLevel_2_7 and
		// OneTime_StartLevel_2_7.
		string levelCode = nRegion + "_" + nLevel;

		Dictionary<string, object> p = Instance.BaseDictionary;
		p.Add("Airplane", App.User.SelectedAirplane.Name);
		// A level that is not MissionData reaches LevelDesc as null and is described as "?_?_?".
		p.Add("LevelDesc", LevelDesc(level as MissionData));
		Instance.Logger.LogEvent("StartLevel_" + levelCode, p, false);
		Instance.LogSingleTimeEvent("StartLevel_" + levelCode, "OneTime_StartLevel_" + levelCode, p);
		// Keyed only by region number, so every level of the same region shares one
		// PlayedNewRegion_ key.
		Instance.LogSingleTimeEvent("PlayedNewRegion_" + nRegion, "OneTime_PlayedNewRegion_" + nRegion, p);
	}

	public static void WinLevel(LevelData level, int starCount, int retryCount) {
		int nLevel = level.Number;
		int nRegion = level.Region.Number;
		string levelCode = nRegion + "_" + nLevel;

		Dictionary<string, object> p = Instance.BaseDictionary;
		p.Add("Airplane", App.User.SelectedAirplane.Name);
		p.Add("LevelDesc", LevelDesc(level as MissionData));
		p.Add("Stars", starCount);
		p.Add("retryCount", retryCount);
		Instance.Logger.LogEvent("WonLevel_" + levelCode, p, false);
		Instance.LogSingleTimeEvent("WonLevel_" + levelCode, "OneTime_WonLevel_" + levelCode, p);
	}

	public static void ObjectiveCompleted(LevelData level, int objective) {
		int nLevel = level.Number;
		int nRegion = level.Region.Number;
		// Region 1, level 4, objective 2 gives "1_4_2". The single-time call receives null
		// parameters.
		string mission = nRegion + "_" + nLevel + "_" + objective;

		Instance.Logger.LogEvent("ObjectiveCompleted_" + mission, false);
		Instance.LogSingleTimeEvent("ObjectiveCompleted_" + mission, "OneTime_ObjectiveCompleted_" + mission, null);
	}

	public static void RetryLevel(LevelData level, CheckpointTrigger checkpoint) {
		// A null checkpoint counts as 0. For example, region 1, level 5 with no checkpoint logs
		// RetryCheckpointLevel_1_5_0.
		int nCheckpoint = 0;
		if (checkpoint != null)
			nCheckpoint = checkpoint.Id;

		int nLevel = level.Number;
		int nRegion = level.Region.Number;
		string checkpointCode = nRegion + "_" + nLevel + "_" + nCheckpoint;

		Dictionary<string, object> p = Instance.BaseDictionary;
		p.Add("LevelDesc", LevelDesc(level as MissionData));
		Instance.Logger.LogEvent("RetryCheckpointLevel_" + checkpointCode, p, false);
	}

	public static void FailLevel(LevelData level) {
		int nLevel = level.Number;
		int nRegion = level.Region.Number;
		string levelCode = nRegion + "_" + nLevel;

		Dictionary<string, object> p = Instance.BaseDictionary;
		p.Add("LevelDesc", LevelDesc(level as MissionData));
		Instance.Logger.LogEvent("LoseLevel_" + levelCode, p, false);
		Instance.LogSingleTimeEvent("LoseLevel_" + levelCode, "OneTime_LoseLevel_" + levelCode, p);
	}

	public static void LogRemoteConfigUpdated(string hash) {	
		Dictionary<string, object> p = Instance.BaseDictionary;
		p.Add("Hash", hash);
		Instance.Logger.LogEvent("RemoteConfigUpdated", p, false);
	}

	public static void FacebookLoginPopupDisplayed() {
		Dictionary<string, object> p = Instance.BaseDictionary;
		// Records "None" when no level has been played yet. Otherwise it records the level number
		// as a string.
		p.Add("LevelNumber", App.LastPlayedLevel == null ? "None" :
			App.LastPlayedLevel.Level.Number.ToString());
		Instance.Logger.LogEvent("FacebookLoginPopupDisplayed", p, false);
	}

	public static void FacebookLoginStart() {
		Dictionary<string, object> p = Instance.BaseDictionary;
		p.Add("LevelNumber", App.LastPlayedLevel == null ? "None" :
			App.LastPlayedLevel.Level.Number.ToString());
		Instance.Logger.LogEvent("FacebookLoginStart", p, false);
	}

	public static void FacebookLoginSucceeded() {
		Dictionary<string, object> p = Instance.BaseDictionary;
		p.Add("LevelNumber", App.LastPlayedLevel == null ? "None" :
			App.LastPlayedLevel.Level.Number.ToString());
		Instance.Logger.LogEvent("FacebookLoginSucceeded", p, false);
	}

	public static void FacebookLoginFailed(FacebookLoginFailReason reason) {
		Dictionary<string, object> p = Instance.BaseDictionary;
		p.Add("Reason", reason.ToString());
		p.Add("LevelNumber", App.LastPlayedLevel == null ? "None" :
			App.LastPlayedLevel.Level.Number.ToString());
		Instance.Logger.LogEvent("FacebookLoginFailed", p, false);
	}

	public static void FacebookInviteFriendsStart(int number) {
		Dictionary<string, object> p = Instance.BaseDictionary;
		// The count is sent as a string, not as an int.
		p.Add("Number", number.ToString());
		Instance.Logger.LogEvent("FacebookInviteFriends", p, false);
	}

	public static void FacebookInvitedFriends(int number) {
		Dictionary<string, object> p = Instance.BaseDictionary;
		p.Add("Number", number.ToString());
		Instance.Logger.LogEvent("FacebookInvitedFriends", p, false);
	}

	public static void FacebookInviteFriendsCancelled() {
		Dictionary<string, object> p = Instance.BaseDictionary;
		Instance.Logger.LogEvent("FacebookInviteFriendsCancelled", p, false);
	}

	public static void FacebookFriendsPlaying() {
		// Goes only through the single-time path. No regular event is logged here.
		Instance.LogSingleTimeEvent("FacebookFriendsPlaying", "FacebookFriendsPlayingFirstTime", null);
	}

	public static void PurchaseItem(StoreItem item) {
		// Purchase events are skipped entirely when the logger reports IsSmart. A null item is
		// also dropped.
		if (Instance.Logger.IsSmart || item == null)
			return;
		Dictionary<string, object> p = Instance.BaseDictionary;
		p.Add("LevelDesc", CurrentLevelDesc());
		p.Add("LastLevelDesc", LastLevelDesc());
		p.Add("ItemId", item.name);
		Instance.Logger.LogEvent("BuyItem", p, false);
	}

	public static void PurchaseIapStart(Iap.Id id) {
		if (Instance.Logger.IsSmart)
			return;
		Dictionary<string, object> p = Instance.BaseDictionary;
		p.Add("LevelDesc", CurrentLevelDesc());
		p.Add("LastLevelDesc", LastLevelDesc());
		// The item identifier is taken from index 1 of the Iap.Id.
		p.Add("ItemId", id[1]);
		Instance.Logger.LogEvent("IAP_01_BuyProduct", p, false);
	}

	public static void PurchaseIapSucceeded(Iap.Id id, Iap.ProductInfo product) {
		if (Instance.Logger.IsSmart)
			return;
		Dictionary<string, object> p = Instance.BaseDictionary;
		p.Add("LevelDesc", CurrentLevelDesc());
		p.Add("LastLevelDesc", LastLevelDesc());
		p.Add("ItemId", id[1]);
		// Adds the stored "TotalSessionTimes" preference (0 if absent) to the current session
		// length. For example, 120 stored plus 30 current gives 150.
		p.Add("SessionTimeSum", UnityEngine.PlayerPrefs.GetFloat("TotalSessionTimes", 0) + App.SessionLength);
		Instance.Logger.LogEvent("IAP_02_PaymentOK", p, false);
		// Logs a generic success event and a per-product one with the same parameters. A value
		// purchase is reported only when product info is present.
		Instance.Logger.LogEvent("IAP_02_PaymentOK_" + id.Name, p, false);
		if (product != null) {
			Instance.Logger.PurchaseItemWithValue(id.Name, product.Price, product.CurrencyCode);
		}
	}

	public static void PurchaseIapFailed(Iap.Id id, Iap.BuyResult result) {
		if (Instance.Logger.IsSmart)
			return;
		Dictionary<string, object> p = Instance.BaseDictionary;
		p.Add("LevelDesc", CurrentLevelDesc());
		p.Add("LastLevelDesc", LastLevelDesc());
		p.Add("ItemId", id[1]);
		// A cancellation gets its own event with no Reason. Every other result is logged as a
		// failure, with the result name as Reason.
		if (result == Iap.BuyResult.Cancelled) {
			Instance.Logger.LogEvent("IAP_02_PaymentCancelled", p, false);
		} else {
			p.Add("Reason", result.ToString());
			Instance.Logger.LogEvent("IAP_02_PaymentFailed", p, false);
		}
	}

	public static void IapReceiptValidationFail(string errorCode) {
		Dictionary<string, object> p = Instance.BaseDictionary;
		p.Add("Error", errorCode);
		p.Add("OS", UnityEngine.SystemInfo.operatingSystem);
		Instance.Logger.LogEvent("IapReceiptValidationFail", p, false);
	}

	public static void IapReceiptValidationSuccess() {
		Instance.Logger.LogEvent("IapReceiptValidationSuccess", false);
	}

	public static void TrackBannerAdEvent(AdsAnalytics.AdEventBanEnum adEvent, string location, string
			providerCode) {
		// The event code is computed before the provider check. A null providerCode drops the
		// event, and a null location is sent as an empty string.
		var adEventCode = AdsAnalytics.BannerEventCode(adEvent);
		if (providerCode == null)
			return;
		
		var properties = new Dictionary<string, object> {
			{"ad_type", "b"}, // Banner
			{"ad_provider", providerCode},
			{"ad_event", adEventCode},
			{"ad_location", location ?? string.Empty},
			{"device", UnityEngine.SystemInfo.deviceModel},
		};

		// The event name joins type, provider and code. For example, provider "p" with code "c"
		// gives "ad:b:p:c".
		Instance.Logger.LogEvent("ad:b:" + providerCode + ":" + adEventCode, properties, false);
	}

	public static void TrackInterstitialAdEvent(AdsAnalytics.AdEventIntEnum adEvent, string location,
			string providerCode) {
		// Follows the same rules as the banner tracker, but with ad type "i".
		var adEventCode = AdsAnalytics.EventCode(adEvent);
		if (providerCode == null)
			return;
		
		var properties = new Dictionary<string, object> {
			{"ad_type", "i"}, // Interstitial
			{"ad_provider", providerCode},
			{"ad_event", adEventCode},
			{"ad_location", location ?? string.Empty},
			{"device", UnityEngine.SystemInfo.deviceModel},
		};

		Instance.Logger.LogEvent("ad:i:" + providerCode + ":" + adEventCode, properties, false);
	}

	public static void TrackVideoAdEvent(AdsAnalytics.AdEventVideoEnum adEvent, string providerCode) {
		// Unlike banners and interstitials, video events carry no location key.
		var adEventCode = AdsAnalytics.VideoEventCode(adEvent);
		if (providerCode == null)
			return;
		
		var properties = new Dictionary<string, object> {
			{"ad_type", "v"}, // Video
			{"ad_provider", providerCode},
			{"ad_event", adEventCode},
			{"device", UnityEngine.SystemInfo.deviceModel},
		};
		
		Instance.Logger.LogEvent("ad:v:" + providerCode + ":" + adEventCode, properties, false);
	}

	/// <summary>
	/// Returns "None" when no level is selected. A selected level that is not MissionData becomes
	/// "?_?_?" through LevelDesc.
	/// </summary>
	static string CurrentLevelDesc() {
		if (App.User.Regions.SelectedLevel == null)
			return "None";
		return LevelDesc(App.User.Regions.SelectedLevel as MissionData);
	}

	/// <summary>
	/// Returns "None" when nothing has been played yet, and otherwise describes the played level as
	/// MissionData.
	/// </summary>
	static string LastLevelDesc() {
		if (App.LastPlayedLevel == null)
			return "None";
		var mission = App.LastPlayedLevel.GetLevel<MissionData>();
		return LevelDesc(mission);
	}

	/// <summary>
	/// Has no null checks on the region or level chain. Only a non-mission top level is handled,
	/// via LevelDesc's null branch.
	/// </summary>
	static string LevelTopLevelDesc() {
		return LevelDesc(App.User.Regions.Top.Levels.Top as MissionData);
	}

	/// <summary>
	/// Missions 3 and 4 are renamed to type S and F with number 1, and all others keep type N. For
	/// example, region 2, mission 3 gives "02_S_01", mission 5 gives "02_N_05", and null gives
	/// "?_?_?".
	/// </summary>
	static string LevelDesc(MissionData mission) {
		if (mission != null) {
			string missionType = "N";
			int missionNumber = mission.Number;
			if (mission.Number == 3) {
				missionType = "S";
				missionNumber = 1;
			} else if (mission.Number == 4) {
				missionType = "F";
				missionNumber = 1;
			}

			// The {0:00} format pads to two digits, so region 7 becomes "07". Values of 100 or
			// more keep all their digits.
			return string.Format("{0:00}", mission.Region.Number) + "_" +
			missionType + "_" + string.Format("{0:00}", missionNumber);
		}
		return "?_?_?";
	}

	public static void CurrencyVariation(string kind, StoreItem storeItem, int variation) {
		Dictionary<string, object> p = Instance.BaseDictionary;
		p.Add("LevelDesc", CurrentLevelDesc());
		p.Add("LastLevelDesc", LastLevelDesc());
		p.Add("TopLevelsDesc", LevelTopLevelDesc());
		p.Add("Kind", kind);
		// ItemBought prefers the IAP identifier at index 1, then the item name, and is "No" when
		// there is no store item.
		if (storeItem != null) {
			if (storeItem.IapId != null)
				p.Add("ItemBought", storeItem.IapId[1]);
			else
				p.Add("ItemBought", storeItem.Item.Name);
		} else {
			p.Add("ItemBought", "No");
		}
		p.Add("Delta", variation);
		// Reads the balance at call time, so callers should apply the change before logging it.
		p.Add("BalanceAfter", App.User.SoftCurrency);
		Instance.Logger.LogEvent("SoftCurrencyVar", p, false);
	}

	public static void SetABTestGroup(string name, int group) {
		// With group -1 nothing is logged. Otherwise name "X" and group 2 log event ABTest_X_2,
		// with property ABTest_X set to "2".
		var userProperties = new Dictionary<string, object> {
			{ "ABTest_" + name, group == -1 ? string.Empty : group.ToString() },
		};
		if (group != -1) {
			string newEventId = "ABTest_" + name + "_" + group;
			Instance.Logger.LogEvent(newEventId, userProperties, false);
		}
	}

	public static void BootTimeInvalidated() {
		Instance.Logger.LogEvent("BootTimeInvalidated", false);
	}

	public static void BundleDownloaded(string bundleName) {
		// Like the other bundle and save events, this adds its keys to the base parameters before
		// logging.
		var properties = Instance.BaseDictionary;
		properties.Add("Name", bundleName);

		Instance.Logger.LogEvent("BundleDownloaded", properties, false);
	}

	public static void BundleDownloadError(string bundleName, string error) {
		var properties = Instance.BaseDictionary;
		properties.Add("Name", bundleName);
		properties.Add("Error", error);

		Instance.Logger.LogEvent("BundleDownloadError", properties, false);
	}

	public static void SaveGameReset(string reason) {
		var properties = Instance.BaseDictionary;
		properties.Add("Reason", reason);
		
		Instance.Logger.LogEvent("SaveGameReset", properties, false);
	}

	public static void RestoredLostProgress() {
		Instance.Logger.LogEvent("RestoredLostProgress", false);
	}
}
