/*
 * Schedules the game's local reminders and registers the device for Google Cloud Messaging push.
 * Awake registers with the notification service and clears pending local notifications. Start
 * registers for push, and a successful registration sends the token with locale, region and build
 * number to a push server. Each time the app pauses or quits, all local notifications are
 * cancelled and rebuilt: come-back reminders, then a starter-pack reminder, then a lottery
 * reminder, all numbered through the shared _currentId counter. On resume, incoming remote
 * notifications are checked instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Prime31;
using Framework;
using Debug = UnityEngine.Debug;


public class Notifications : MonoBehaviour
{	
	public static readonly string SpecialPackBoughtSaveKey = "SpecialPackBoughtSaveKey";
	public static readonly string FirstDisplayDateTimeSaveKey = "FirstDisplayDateTime";
	/// <summary>
	/// Length of the starter-pack window; ScheduleStarterPackNotifications fires its reminder two
	/// hours before this window ends.
	/// </summary>
	public static readonly int SpecialPackDurationHours = 48;
	
    /// <summary>
    /// Seconds in an hour and in a day.
    /// </summary>
    public const int Hour2seg = 3600;
    public const int Days2seg = 86400;

	private static readonly string RemotePushBaseUrl = "http://push.example/apps/flightpilot/notifiers/gcm/device";
	private static readonly string RemotePushConsumerKey = "YOUR_CONSUMER_KEY";
	private static readonly string RemotePushConsumerSecret = "YOUR_CONSUMER_SECRET";
	
	private static readonly string _gcmSenderID = "YOUR_GCM_SENDER_ID";
    

	/// <summary>
	/// Localization keys for the come-back reminders; one key is picked at random for each
	/// scheduled reminder.
	/// </summary>
	[SerializeField]
	private List<string> _comeBackMessages;
	
	/// <summary>
	/// Next local notification id; ScheduleLocalNotifications resets it to 1, and each notification
	/// also uses its id as the badge count.
	/// </summary>
	private int _currentId;

	private void Awake()
	{
		GameNotificationServices.RegisterForNotifications();
		// Drops reminders left from the last session so none of them fire while the game is
		// running.
		GameNotificationServices.CancelAllLocalNotifications();

	}
	
	private void Start()
	{
		RegisterForPush();
		
		CheckForIncomingRemoteNotifications();
		
	}
	
	private void RegisterForPush()
	{		
		GoogleCloudMessaging.register(_gcmSenderID);
						
		GoogleCloudMessagingManager.registrationSucceededEvent += OnRegistrationSucceeded;
		GoogleCloudMessagingManager.registrationFailedEvent += OnRegistrationFailed;		
	}
	
	public void OnRegistrationSucceeded( string registrationId )
	{
		Analytics.RemoteNotificationsAccepted();
		Debug.Log( "OnRegistrationSucceeded: " + registrationId );
		
		// An empty id is treated as a failed attempt: registration is requested again and nothing
		// is sent to the server.
		if (string.IsNullOrEmpty(registrationId))
		{
			GoogleCloudMessaging.register(_gcmSenderID);
			return;
		}

		// Country and language come from the Android default Locale through JNI; if either one is
		// empty, the token is not sent.
		var locale = new AndroidJavaClass ("java.util.Locale");
		var defaultLocale = locale.CallStatic<AndroidJavaObject>("getDefault");				
		var country = defaultLocale.Call<string>("getCountry");
		var lang = defaultLocale.Call<string>("getLanguage");
		
		Debug.Log(string.Format("region: {0} locale: {1}", country, lang));		
		if (string.IsNullOrEmpty(country) || string.IsNullOrEmpty(lang))
			return;
		
		// The time zone is passed as an empty string, so the tz field goes out empty.
		StartCoroutine(SendDeviceToken( registrationId, lang, country, string.Empty));
	}

	public void OnRegistrationFailed (string error)
	{
		Analytics.RemoteNotificationsRegistrationError(error);
	}
	
	private void CheckForIncomingRemoteNotifications()
	{
		// Removing the handler before adding it keeps a single subscription, however many times
		// the app resumes.
		GoogleCloudMessagingManager.notificationReceivedEvent -= NotificationReceived;
		GoogleCloudMessagingManager.notificationReceivedEvent += NotificationReceived;
		GoogleCloudMessaging.checkForNotifications();
	}
	
	private void NotificationReceived (Dictionary<string, object> message)
	{
		Debug.Log("Notification Received");
		foreach(var item in message)
		{
			Debug.Log(item.Key + ": " + item.Value.ToString());
		}
		
		
	}

	private string BuildNumber
	{
		// Empty when no build info is available.
		get { return AppBase<App>.BuildInfo == null ? string.Empty : AppBase<App>.BuildInfo.BuildNumber; }
	}

	private IEnumerator SendDeviceToken (string token, string locale, string region, string timeZone)
	{
		var userId = App.UserId;
		// Strips colons from the offset, e.g. "+05:30" becomes "+0530".
		timeZone = timeZone.Replace(":", string.Empty);
		
		var query = string.Format("{0}?token={1}&user_id={2}&locale={3}&region={4}&tz={5}&build_n={6}", RemotePushBaseUrl, token, userId, locale, region, timeZone, BuildNumber);
		// The OAuth header is generated for a POST to this URL with the fields in its query
		// string, while the request below sends the same fields as a form body to the base URL.
		var oauth = new OAuthManager( RemotePushConsumerKey, RemotePushConsumerSecret, string.Empty, string.Empty );
		var authHeader = oauth.generateAuthzHeader(query, "POST" );
			
		var form = new WWWForm();
		form.AddField("token", token);
		form.AddField("user_id", userId);
		form.AddField("locale", locale);
		form.AddField("region", region);
		form.AddField("tz", timeZone);
		form.AddField("build_n", BuildNumber);
		var headers = new Dictionary<string, string>();
		headers.Add("Authorization", authHeader);					
		
		using (var www = new WWW(RemotePushBaseUrl, form.data, headers))
		{
			yield return www;
			// Only a request without an error stores the sent flag in PlayerPrefs and reports to
			// Analytics; a failed request is not retried here.
			if (string.IsNullOrEmpty(www.error))
			{
				PlayerPrefs.SetInt("RemoteNotificationsTokenSent", 1);
				PlayerPrefs.Save();
				
				Analytics.RemoteNotificationTokenSent();
			}
		}
	}

	private void OnApplicationPause(bool paused)
	{
		// Cancelling first keeps the scheduled set from being duplicated across repeated pauses.
		CancelNotifications();

		if (paused)
		{
			ScheduleLocalNotifications();
		}
		else
		{
			CheckForIncomingRemoteNotifications();
		}
	}

	public void RescheduleNotifications()
	{
		CancelNotifications();
		ScheduleLocalNotifications();
	}
	
	public void CancelNotifications()
	{
		GameNotificationServices.ClearLocalNotifications();
		GameNotificationServices.CancelAllLocalNotifications();
	}

	private void ScheduleLocalNotifications()
	{
		// Ids restart at 1 on each rebuild. With come-back messages configured, the six come-back
		// reminders take ids 1 to 6, the starter pack takes 7, and the lottery takes the next free
		// id.
		_currentId = 1;
		
		ScheduleComeBackNotifications();
		ScheduleStarterPackNotifications();
		ScheduleLotteryRewardNotifications();
	}

	private void ScheduleLotteryRewardNotifications()
	{
		// Skipped unless AppDateTime is validated and a lottery reward date has been set.
		if (!AppDateTime.Validated || App.User.LotteryRewardDate == DateTime.MinValue)
			return;
		
		var notification = new GameNotificationServices.GameNotification(_currentId++, 4);
		notification.fireUTCDate = App.User.LotteryRewardDate;
		// The badge count equals this notification's id, because the counter has already been
		// incremented.
		notification.badgeCount = _currentId - 1;
		notification.alertBody = Localization.Get("LotteryTicketNotificationMessage");
		GameNotificationServices.ScheduleLocalNotification(notification);					
	}

	private void OnApplicationQuit()
	{
		RescheduleNotifications();
	}

	private void ScheduleComeBackNotifications()
	{
		// With no messages there is nothing to pick from, so no come-back reminders are scheduled.
		if (_comeBackMessages.Count == 0)
		{
			return;
		}

		// Number of days from now until each reminder fires, six reminders in all.
		ScheduleComeBackForDays(1, 3, 7, 12, 28, 56);
	}
	
	private void ScheduleStarterPackNotifications()
	{
		// Runs only once a first-display time has been saved; the stored string must be parseable
		// by DateTime.Parse.
		if ( PlayerPrefs.HasKey( FirstDisplayDateTimeSaveKey ) )
		{
			string timestampStr = PlayerPrefs.GetString(FirstDisplayDateTimeSaveKey, string.Empty);
			DateTime savedTime = DateTime.Parse(timestampStr);
			// Fires two hours before the 48-hour window ends; e.g. a pack first shown at 10:00
			// gives a reminder 46 hours later, at 08:00 two days on.
			DateTime timestamp = savedTime.AddHours(SpecialPackDurationHours - 2);
			
			// No reminder is scheduled once that moment has passed.
			if (timestamp > DateTime.Now)
			{
				var notification = new GameNotificationServices.GameNotification(_currentId++, 3);
				notification.fireUTCDate = timestamp;
				notification.badgeCount = _currentId - 1;
				notification.alertBody = "Pilot, this is your last chance to get the starter pack";
				GameNotificationServices.ScheduleLocalNotification(notification);
			}
		}
	}

	/// <summary>
	/// Each day value gets its own notification, fired that many days after the current UTC time.
	/// </summary>
	private void ScheduleComeBackForDays(params int[] days)
	{
		foreach (var d in days)
		{
			var notification = new GameNotificationServices.GameNotification(_currentId++, 2);
			notification.fireUTCDate = DateTime.UtcNow.AddDays(d);
			notification.badgeCount = _currentId - 1;
			// Random.Range with int arguments excludes the upper bound, so any index in the list
			// can be picked.
			notification.alertBody = Localization.Get(_comeBackMessages[UnityEngine.Random.Range(0, _comeBackMessages.Count)]);
			GameNotificationServices.ScheduleLocalNotification(notification);
		}		
	}
}
