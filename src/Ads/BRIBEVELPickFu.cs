/*
 * Offers an in-game picture survey as a rewarded video. IsReady and IsIncentivizedReady call
 * SetupSurveyIfNecessary, which picks a random valid, unseen survey for the player's A/B group
 * and, if it has remote images, downloads them in a coroutine before the state becomes ready.
 * ShowIncentivized checks config, language and daily limit, opens the NGUI widget with the survey
 * and reward callback, then records the daily counter and seen id in PlayerPrefs. It finally
 * resets the state so the next check picks another survey. Chosen survey and state are static and
 * shared by all instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.Assertions;
using String = System.String;
using UnityEngine.Advertisements;

namespace Ads
{
    public class BRIBEVELPickFu : Video
    {
		/// <summary>
		/// Survey entry from remote config; each of the two options needs a local or remote image,
		/// and the remote textures are filled in by LoadSurveyAssets.
		/// </summary>
		public class BRIBEVELPickFuConfigSurvey
        {
            public float ab_chance;
            public float custom_background_r;
   			public float custom_background_g;
   			public float custom_background_b;
			public float custom_background_a;
			public bool has_custom_background;
			public string id;
            public string id_a;
            public string id_b;
            public string local_a;
            public string local_b;
            public string question;
            public string remote_a;
            public string remote_b;
            public Texture remote_a_texture;
            public Texture remote_b_texture;

			public bool HasRemoteOption()
			{
				return IsValidString(remote_a) || IsValidString(remote_b);
			}
			
			public bool IsValid()
			{
				// All three ids must be set and each option must have a source; example: id, id_a
				// and id_b set with only local_a and remote_b is valid.
				if (IsValidString(id) && IsValidString(id_a) && IsValidString(id_b))
				{
					return (IsValidString(local_a) || IsValidString(remote_a)) && (IsValidString(local_b) || IsValidString(remote_b));
				}
				else
				{
					return false;
				}
			}
			
			public bool IsValidString(string value)
			{
				return value != null && value.Length > 0;
			}
        }

        class BRIBEVELPickFuConfigGroup
        {
            public List<string> languages = new List<string>();			
            public int maxNumberOfSurveysPerDay;
            public List<BRIBEVELPickFuConfigSurvey> surveys = new List<BRIBEVELPickFuConfigSurvey>();

            // Configuration of the layout.
            public bool closeButtonVisible = false;
            public int minAnswerLengthToBeValid = 10;
            public float timeSimulatingProcessingAnswer = 3;
        }

        class BRIBEVELPickFuConfig : Config
		{
			public static readonly BRIBEVELPickFuConfig Default = new BRIBEVELPickFuConfig();
			/// <summary>
			/// Indexed by the player's A/B test group number.
			/// </summary>
			public List<BRIBEVELPickFuConfigGroup> Groups = new List<BRIBEVELPickFuConfigGroup>();
		}

		/// <summary>
		/// PENDING_SETUP and ERROR make the next readiness check choose a survey, LOADING_ASSETS
		/// waits for downloads, and READY lets ShowIncentivized run.
		/// </summary>
		enum SurveyState
		{
			SURVEYSTATE_ERROR,
			SURVEYSTATE_LOADING_ASSETS,
			SURVEYSTATE_PENDING_SETUP,
			SURVEYSTATE_READY
		};

		public const string keyBRIBEVELPickFuCancels = "keyBRIBEVELPickFuCancels";
		public const string keyBRIBEVELPickFuImpressions = "keyBRIBEVELPickFuImpressions";
		public const string keyBRIBEVELPickFuSubmissions = "keyBRIBEVELPickFuSubmissions";		
		const string _keyBRIBEVELPickFuSurveyCounterCurrentDay = "keyBRIBEVELPickFuSurveyCounterCurrentDay";
		const string _keyBRIBEVELPickFuSurveyDay = "keyBRIBEVELPickFuSurveyDay";
		/// <summary>
		/// Key of a comma-separated list of survey ids already shown; ids in it are never chosen
		/// again.
		/// </summary>
		const string _keyBRIBEVELPickFuSurveysAlreadyShown = "keyBRIBEVELPickFuSurveysAlreadyShown";		
        public const string keyBRIBEVELPickFuTaps = "keyBRIBEVELPickFuTaps";
        static BRIBEVELPickFuConfigSurvey _chosenSurvey = null;
		static SurveyState _state = SurveyState.SURVEYSTATE_PENDING_SETUP;

		[SerializeField]
		private GameObject prefabWidgetBRIBEVELPickFu;

		private bool _closeButtonVisible = true;
		private int _minAnswerLengthToBeValid = 10;
		private float _timeSimulatingProcessingAnswer = 3;
		
		// Public properties.
		public bool CloseButtonVisible { get { return _closeButtonVisible; } }
		public int MinAnswerLengthToBeValid { get { return _minAnswerLengthToBeValid; } }
		public float TimeSimulatingProcessingAnswer { get { return _timeSimulatingProcessingAnswer; } }
		
		// Publics.
        public override void Show()
        {
        }

		public override bool SupportsIncentivized
        {
            // Same check as IsEnabled, so it turns false once the daily limit is used or no unseen
            // valid survey remains.
            get { return IsEnabled();  }
        }
		
        public override void ShowIncentivized(Action<bool> completed)
        {
			if (!IsEnabled())
			{
				return;
			}
			
			// Needs a survey prepared by an earlier IsReady or IsIncentivizedReady call; this
			// method never starts setup itself.
			if (!HasCachedSurvey())
			{
				return;
			}
			
			if (_chosenSurvey == null)
			{
				return;
			}
			
			// Locate the canvas.		
            ScreenController screenController = FindObjectOfType<ScreenController>();
			if (screenController == null)
			{
				return;
			}
			
			// Get the canvas.
			UIRoot uiRoot = screenController.GetComponent<UIRoot>();
			if (uiRoot == null)
			{
				return;
			}
						
           	// Load the prefab.
			GameObject prefabWidgetBRIBEVELPickFu = Resources.Load("WidgetBRIBEVELPickFu") as GameObject;
			// The prefab comes from Resources, not the serialized field, and becomes a child of
			// the NGUI root.
			GameObject widgetObject = NGUITools.AddChild(uiRoot.gameObject, prefabWidgetBRIBEVELPickFu);
			WidgetBRIBEVELPickFu widget = widgetObject.GetComponent<WidgetBRIBEVELPickFu>();
			widget.Show(_chosenSurvey, completed);
			
			// Save the number of times we have shown a BRIBEVEL Pick FU already.
			int surveyCountCurrentDay = GetUpdatedSurveysCounter() + 1;
			PlayerPrefs.SetFloat(_keyBRIBEVELPickFuSurveyDay, GetCurrentDay());
			PlayerPrefs.SetInt(_keyBRIBEVELPickFuSurveyCounterCurrentDay, surveyCountCurrentDay);

			// Save the last shown BRIBEVEL Pick Fu ad.
			SaveSurveyAsAlreadyBeenSeen(_chosenSurvey);
			
			// Chosen survey has been used, clear it.
			_chosenSurvey = null;
			// Back to PENDING_SETUP so the next readiness check chooses a new unseen survey.
			_state = SurveyState.SURVEYSTATE_PENDING_SETUP;
		}
		
        public override bool IsReady()
        {
			SetupSurveyIfNecessary();
			return HasCachedSurvey();
        }
		
        public override bool IsIncentivizedReady()
        {	
			SetupSurveyIfNecessary();
			return HasCachedSurvey();
        }
		
		// Base
        protected override Config GetConfig()
        {
			// Return the BRIBEVEL Pick Fu Config.
			return App.RemoteConfig.Get<BRIBEVELPickFuConfig>("BRIBEVELPickFu") ?? BRIBEVELPickFuConfig.Default;		
        }	
		
		private BRIBEVELPickFuConfig GetConfigPickFu()
        {
			// Return the BRIBEVEL Pick Fu Config.
			return App.RemoteConfig.Get<BRIBEVELPickFuConfig>("BRIBEVELPickFu") ?? BRIBEVELPickFuConfig.Default;
        }	

		private float GetCurrentDay()
		{
			TimeSpan span = AppDateTime.UtcNow.Subtract(new System.DateTime(2016, 1, 1));
			// Whole days since a fixed UTC epoch, so the value grows by 1 at each UTC day change.
			return span.Days;
		}

		private BRIBEVELPickFuConfigSurvey GetRandomValidSurvey(BRIBEVELPickFuConfigGroup group)
		{
			List<BRIBEVELPickFuConfigSurvey> validSurveys = new List<BRIBEVELPickFuConfigSurvey>();
			
			// Get all surveys that have not yet been presented.
			foreach(BRIBEVELPickFuConfigSurvey survey in group.surveys)
			{
				if (!survey.IsValid())
				{
					continue;
				}
				
				if (HasSurveyAlreadyBeenSeen(survey))
				{
					continue;
				}
				
				validSurveys.Add(survey);
			}

			// Select a random one from the currently valid ones.
			if (validSurveys.Count > 0)
			{
				// The int overload of Random.Range excludes the upper bound, so the index stays
				// within 0 to Count-1.
				return validSurveys[UnityEngine.Random.Range(0, validSurveys.Count)];
			}
			else
			{
				return null;
			}
		}
		
		private int GetUpdatedSurveysCounter()
		{
			float lastSurveyDay = PlayerPrefs.GetFloat(_keyBRIBEVELPickFuSurveyDay);
			// The stored count counts only while the saved day is today. Example: saved 100 and
			// now 100 return the stored count; now 101 returns 0.
			if(Mathf.Abs(lastSurveyDay - GetCurrentDay()) > 0.1f)
			{
				// we have not shown a survey today yet
				return 0;
			}
			
			return PlayerPrefs.GetInt(_keyBRIBEVELPickFuSurveyCounterCurrentDay);
		}
		
		private bool HasCachedSurvey()
		{
			// Ready means READY state, a chosen survey and the remote texture of each remote option loaded.
			return _state == SurveyState.SURVEYSTATE_READY &&
				   _chosenSurvey != null &&
				   (_chosenSurvey.remote_a_texture != null || !_chosenSurvey.IsValidString(_chosenSurvey.remote_a)) &&
				   (_chosenSurvey.remote_b_texture != null || !_chosenSurvey.IsValidString(_chosenSurvey.remote_b));
		}

		private bool HasSurveyAlreadyBeenSeen(BRIBEVELPickFuConfigSurvey survey)
		{
			string alreadySurveyedPref = PlayerPrefs.GetString(_keyBRIBEVELPickFuSurveysAlreadyShown);
			string[] surveysAlreadyDisplayed = alreadySurveyedPref.Split(new char[] { ',' });
			
			foreach(string shownId in surveysAlreadyDisplayed)
			{
				if (survey.id == shownId)
				{
					return true;
				}
			}
			
			return false;
		}
		
		private bool IsEnabled()
        {
			BRIBEVELPickFuConfig config = GetConfigPickFu();
			if (config.Enabled)
			{
				// Get the test setting.
				int testGroup = App.ABTestManager.GetGroup(ABTestManager.TestGroup.BRIBEVELPickFuTest);				
				if (testGroup < config.Groups.Count)
				{
					BRIBEVELPickFuConfigGroup group = config.Groups[testGroup];
										
					// An empty language list allows every language; otherwise the SystemLanguage
					// name, for example English, must be listed.
					bool validLanguage = (group.languages.Count == 0 || group.languages.Contains(Application.systemLanguage.ToString()));
					// Example: with maxNumberOfSurveysPerDay 2 and a counter of 2 today, no slots
					// are left.
					bool hasSlotsLeft = (GetUpdatedSurveysCounter() < group.maxNumberOfSurveysPerDay);
					
					if (validLanguage && hasSlotsLeft)
					{
						foreach(BRIBEVELPickFuConfigSurvey s in group.surveys)
						{
							if(s.IsValid() && !HasSurveyAlreadyBeenSeen(s))
							{
								return true;
							}
						}
					}
				}
			}
			
			return false;
		}		        

        IEnumerator LoadSurveyAssets()
        {
			_state = SurveyState.SURVEYSTATE_LOADING_ASSETS;
			
			// Counts the needed downloads and decrements on each success, so READY is set only
			// when every requested image arrived; any failure leaves ERROR and the next setup
			// chooses again.
			int texturesToCache = 0;
			if (_chosenSurvey.IsValidString(_chosenSurvey.remote_a))
			{
				texturesToCache ++;
			}
			
			if (_chosenSurvey.IsValidString(_chosenSurvey.remote_b))
			{
				texturesToCache ++;
			}

            if (_chosenSurvey.IsValidString(_chosenSurvey.remote_a))
            {
                WWW wwwA = new WWW(_chosenSurvey.remote_a);
                // Downloads run one after the other; the second starts only after the first has
                // finished.
                yield return wwwA;

                if (string.IsNullOrEmpty(wwwA.error))
                {

                    // LoadImageIntoTexture resizes this 1x1 texture to the downloaded image.
                    Texture2D texture = new Texture2D(1, 1);
                    wwwA.LoadImageIntoTexture(texture);

                    _chosenSurvey.remote_a_texture = texture;
					texturesToCache --;
                }
                else
                {
					// load failed.
					_state = SurveyState.SURVEYSTATE_ERROR;							
					yield break;
                }
            }
			
			if (_chosenSurvey.IsValidString(_chosenSurvey.remote_b))
            {	
                WWW wwwB = new WWW(_chosenSurvey.remote_b);
                yield return wwwB;

                if(string.IsNullOrEmpty(wwwB.error))
                {
                    Texture2D texture = new Texture2D(1, 1);
                    wwwB.LoadImageIntoTexture(texture);

                    _chosenSurvey.remote_b_texture = texture;
					texturesToCache --;
                }
                else
                {
					// load failed.
					_state = SurveyState.SURVEYSTATE_ERROR;
                }
            }
			
			if (texturesToCache == 0)
			{
				_state = SurveyState.SURVEYSTATE_READY;
			}
			
			yield return (null);
        }
		
		private void SaveSurveyAsAlreadyBeenSeen(BRIBEVELPickFuConfigSurvey survey)
		{
			// save this one as already used.
			string alreadySurveyedPref = PlayerPrefs.GetString(_keyBRIBEVELPickFuSurveysAlreadyShown);
			// A comma is added only when earlier ids exist, so the list never starts with one.
			if (alreadySurveyedPref.Length > 0)
			{
				alreadySurveyedPref += "," + survey.id;
			}
			else
			{
				alreadySurveyedPref = survey.id;
			}
			
			PlayerPrefs.SetString(_keyBRIBEVELPickFuSurveysAlreadyShown, alreadySurveyedPref);			
			// Written to disk at once so the seen list survives the app closing.
			PlayerPrefs.Save();			
		}
		
		private void SetupSurveyIfNecessary()
		{		
			// ERROR retries here, while LOADING_ASSETS falls through, so repeated readiness checks
			// during a download start no second coroutine.
			if (_state == SurveyState.SURVEYSTATE_PENDING_SETUP || _state == SurveyState.SURVEYSTATE_ERROR)
			{				
				int testGroup = App.ABTestManager.GetGroup(ABTestManager.TestGroup.BRIBEVELPickFuTest);
				BRIBEVELPickFuConfig config = GetConfigPickFu();
				if (testGroup >= config.Groups.Count)
				{
					return;
				}
				BRIBEVELPickFuConfigGroup group = config.Groups[testGroup];
				_closeButtonVisible = group.closeButtonVisible;
				_minAnswerLengthToBeValid = group.minAnswerLengthToBeValid;
				_timeSimulatingProcessingAnswer = group.timeSimulatingProcessingAnswer;
				
				// Null when every survey in the group is invalid or already seen; the state then
				// stays unchanged and no survey is cached.
				_chosenSurvey = GetRandomValidSurvey(group);
				if (_chosenSurvey != null)
				{				
					if (_chosenSurvey.HasRemoteOption())
					{
						// Need to download images first.
						StartCoroutine(LoadSurveyAssets());
					}
					else
					{
						// no network needed, we are READY!
						_state = SurveyState.SURVEYSTATE_READY;
					}
				}
			}
			else if(_state == SurveyState.SURVEYSTATE_READY)
			{
				// A READY survey lacking the texture of a remote option is dropped, so the next check
				// chooses again.
				if (_chosenSurvey != null && !HasCachedSurvey())
				{
					// ready but can't find this texture, reset.
					_chosenSurvey = null;
					_state = SurveyState.SURVEYSTATE_PENDING_SETUP;
				}
			}
		}

		void Start()
		{
			
		}
	}
}
