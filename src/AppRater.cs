/*
 * Decides whether to prompt the player to rate the game and, if so, shows the prompt through the
 * shared info popup screen. AskForRating checks a saved flag, network reachability and a remote
 * config (falling back to built-in defaults) against level and star thresholds. It then shows the
 * popup and records that it asked. The popup buttons are wired to handlers that unsubscribe
 * themselves, and the confirm path reads the config again to pick a store link for the current
 * operating system. A separate like-game question can lead into the same rating popup one frame
 * later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AppRater : Framework.AutoCreateSingleton<AppRater>
{
	private class SaveTag
	{
		public static readonly string AskedForRating = "AppRaterAskedForRating";
	}

	public static bool AskedForRating
	{
		get
		{
			// GetInt yields 0 for a missing key, so this stays false until AskForRating stores 1.
			return PlayerPrefs.GetInt(SaveTag.AskedForRating) != 0;
		}
	}
	
	[Serializable]
	private class Config
	{
		public static readonly Config Default = new Config();
		
		public bool Enabled = true;
		public string ButtonYes = "Rate It";
		public string ButtonNo = "No";
		public int MinimumLevelNumber = 0;
		/// <summary>
		/// With the default config, stars must be at least 6 for the prompt to appear.
		/// </summary>
		public int MinimumStars = 6;
		public Dictionary<string, string> Url = new Dictionary<string, string>
		{
			{"*", "market://details?id=com.example.flightpilot"},
		};
		public Dictionary<string, string> Title = new Dictionary<string, string>();
		public Dictionary<string, string> Message = new Dictionary<string, string>();

		public string GetOSUrl()
		{
		    if (Url == null)
		    {
		        return null;
		    }
			string os = SystemInfo.operatingSystem;
			
			// The first key found inside the OS string wins. If several keys match, which one is
			// chosen depends on dictionary order. The "*" entry is normally reached through the
			// fallback below.
			foreach (var entry in Url)
			{
				if (os.Contains(entry.Key))
				{
					return entry.Value;
				}
			}
			return Url.ContainsKey("*") ? Url["*"] : null;
		}
		
		public string GetTitle()
		{
		    if (Title == null)
		    {
		        return null;
		    }
			string locTitle = null;
		    // The entry is looked up by the current language name. The chosen string is then tried
		    // as a localization key and returned unchanged if no such key exists, so config values
		    // may be either keys or literal text.
		    if (!Title.TryGetValue(App.CurrentLanguage.ToString(), out locTitle))
		    {
		        locTitle = "AppRateTitle";
		    }
		    return Localization.Exists(locTitle) ? Localization.Get(locTitle) : locTitle;
		}
		
		public string GetMessage()
		{
		    if (Message == null)
		    {
		        return null;
		    }
			string locMessage = null;
		    if (!Message.TryGetValue(App.CurrentLanguage.ToString(), out locMessage))
		    {
		        locMessage = "AppRateMessage";
		    }
		    
		    return Localization.Exists(locMessage) ? Localization.Get(locMessage) : locMessage;
		}
	}

	private static Config GetConfig()
	{
		// Without a remote entry, the shared Default instance is used.
		return App.RemoteConfig.Get<Config>("AppRater") ?? Config.Default;
	}

	public static bool AskForRating(int levelNumber, int stars)
	{
		if (AskedForRating)
		{
			return false;
		}
		
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
		    return false;
		}
		
		Config config = GetConfig();
		if (!config.Enabled)
		{
			return false;
		}
		
		// Example with defaults: level 3 with 5 stars fails the star check and returns false.
		if (levelNumber < config.MinimumLevelNumber || stars < config.MinimumStars)
		{
			return false;
		}
		
		Instance.ShowRatingPopup(config);
		// The flag is saved whether or not the player rates, so the prompt is not offered again.
		// Save flushes it at once.
		PlayerPrefs.SetInt(SaveTag.AskedForRating, 1);
		PlayerPrefs.Save();
		
		return true;
	}

	private static void _askForReview(string title, string message, string iTunesUrl, bool displayLater)
	{
	}
	
	private static void _continueToRateURL()
	{
	}
	
	private void ShowRatingPopup(Config config)
	{
		Analytics.ShowReviewPopup();
		AskForReview(config.GetTitle(), config.GetMessage(), config.GetOSUrl(), false, config.ButtonYes, config.ButtonNo, null);
	}
	
	private void AskForReview(string title, string message, string iTunesUrl, bool displayLater, string buttonYes, string buttonNo, string buttonLater)
	{
		// This requires a ScreenController in the scene, and the popup is looked up again on every
		// call.
		InfoPopupScreen infoPopupScreen = FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();
		infoPopupScreen.Show();
		infoPopupScreen.Setup(title, message, buttonNo, buttonYes);
		
		// Both handlers remove both subscriptions, so each showing fires at most one of them once.
		infoPopupScreen.EventButtonPressed += RateContinue;
		infoPopupScreen.EventCancelPressed += RateCancel;
	}
	
	private void RateContinue()
	{
		InfoPopupScreen infoPopupScreen = FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();
		infoPopupScreen.EventButtonPressed -= RateContinue;
		infoPopupScreen.EventCancelPressed -= RateCancel;
		
		ContinueToRateURL();
	}
	
	private void RateCancel()
	{
		InfoPopupScreen infoPopupScreen = FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();
		infoPopupScreen.EventButtonPressed -= RateContinue;
		infoPopupScreen.EventCancelPressed -= RateCancel;
	}
	
	private void AskLikeGame(string title, string message, string buttonYes, string buttonNo)
	{
		Analytics.ShowLikeGamePopup();
		InfoPopupScreen popup = FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();
		popup.Show();
		popup.Setup(title, message, buttonNo, buttonYes);
		// Both locals are declared before assignment so each lambda can unsubscribe the other.
		Action yes = null, no = null;
		yes = () => { popup.EventButtonPressed -= yes; popup.EventCancelPressed -= no; StartCoroutine(AfterPopup("like")); };
		no = () => { popup.EventButtonPressed -= yes; popup.EventCancelPressed -= no; AppLikeOptionSelected("no"); };
		popup.EventButtonPressed += yes;
		popup.EventCancelPressed += no;
	}
	
	// The popup hides itself after its handlers: the next question waits a frame to reuse it.
	private System.Collections.IEnumerator AfterPopup(string option)
	{
		yield return null;
		AppLikeOptionSelected(option);
	}
	
	private void ContinueToRateURL()
	{
		string url = GetConfig().GetOSUrl();
		// The URL is null when no key matches the OS and there is no "*" entry.
		if (!string.IsNullOrEmpty(url))
		{
			Application.OpenURL(url);
		}
	}
	
	private void AppLikeOptionSelected(string option)
	{
		if (option=="like") 
		{
			Analytics.LikeGameYesSelected();
			ShowRatingPopup(GetConfig());
		} 
		else 
		{
			Analytics.LikeGameNoSelected();
		}
	}
	
	private void AppReviewOptionSelected(string option)
	{
		if (option=="review") 
		{
			Analytics.ReviewAppSelected();
			ContinueToRateURL();
		} 
		else
		{
			Analytics.CancelReviewSelected();
		}
		
		// Destroys the singleton's game object after the choice.
		Destroy(gameObject);
	}
}
