/*
 * Reports achievement progress to the platform social service, based on flight time and
 * transported totals. Start subscribes to the user's flight-time event and OnDestroy unsubscribes.
 * Flight time in whole minutes drives the HawaiiToVegas achievement, while UpdateTransport keeps a
 * running total in PlayerPrefs for Transporter. Progress is converted to a percentage of an
 * achievement's configured Steps, and it is reported only for configured achievements while the
 * local user is authenticated.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Framework;

namespace Social
{
	public class AchievementManager : MonoBehaviour
	{
        [Serializable]
        private class Achievement
        {
            [SerializeField]
            private string _IdGameCenter;
            [SerializeField]
            private string _IdGooglePlay;
            [SerializeField]
            private AchievementType _achievementType;
            [SerializeField]
            private float _steps;

            public AchievementType AchievementType
            {
                get { return _achievementType; }
            }

            public float Steps
            {
                get { return _steps; }
            }

            /// <summary>
            /// Only the Google Play id is used for reporting.
            /// </summary>
            public string AchievementId
            {
                get { return _IdGooglePlay; }
            }
        }

        public enum AchievementType
        {
            SpeedOfSound,
            Transporter,
            HawaiiToVegas,
            WaterLanding,
            UnderTheBridge
        }

        [SerializeField]
        private List<Achievement> _achievements; 

        /// <summary>
        /// Last minute count seen; progress is reported only when this count changes.
        /// </summary>
        private int _flightTimeMinutes;

	    public void Refresh()
	    {
	        // Replays the current total with nothing added; this reports only if the minute count
	        // differs from the last one seen.
	        OnFlightTimeChanged(App.User.TotalFlightTime, 0);
	    }

	    public void Start()
        {
            App.User.EventFlightTimeChanged += OnFlightTimeChanged;
        }
        
        private void OnDestroy()
        {
            // Skipped when the App singleton is already gone.
            if(Singleton<App>.IsValid)
                App.User.EventFlightTimeChanged -= OnFlightTimeChanged;
        }

	    private void OnFlightTimeChanged(float total, float added)
	    {
	        // Converts seconds to whole minutes, e.g. 18059 s gives 300 minutes, the unlock
	        // threshold.
	        int flightTimeMins = Mathf.FloorToInt(total/60);

	        if (flightTimeMins != _flightTimeMinutes)
            {
                _flightTimeMinutes = flightTimeMins;

                if (flightTimeMins >= 300)
	            {
	                RegisterAchievement(AchievementType.HawaiiToVegas);
	            }
	            else
	            {
	                UpdateAchievement(AchievementType.HawaiiToVegas, flightTimeMins);
	            }
	        }
	    }

	    public void UpdateTransport(int transported)
		{
			// Running total kept across sessions in PlayerPrefs.
			int total = PlayerPrefs.GetInt("TotalTransported", 0) + transported;
			PlayerPrefs.SetInt("TotalTransported", total);
			PlayerPrefs.Save();

			UpdateAchievement(AchievementType.Transporter, total);
		}

        public void UpdateAchievement(AchievementType achievementType, float step)
        {
            Achievement achievement = _achievements.Find(a => a.AchievementType == achievementType);
            // Percentage of the configured Steps, e.g. step 150 of 300 gives 50; the type must
            // have an entry in _achievements.
            RegisterAchievement(achievementType, (step*100f)/achievement.Steps);
        }

        public void RegisterAchievement(AchievementType achievementType, float percent = 100f)
        {
            Achievement achievement = _achievements.Find(a => a.AchievementType == achievementType);

            // Unconfigured types and unauthenticated users are skipped silently, and the result of
            // the report is ignored.
            if (achievement != null && UnityEngine.Social.localUser.authenticated)
            {
                UnityEngine.Social.ReportProgress(achievement.AchievementId, percent, (bool result) => {});
            }            
        }
    }
}
