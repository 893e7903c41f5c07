using System.Collections.Generic;
using UnityEngine;

namespace Framework
{
	/// The analytics service's logger, made by AnalyticsBase.CreateLogger.
	public interface IAnalyticsLogger
	{
		bool IsSmart { get; }
		void LogEvent(string eventId, bool timed);
		void LogEvent(string eventId, Dictionary<string, object> parameters, bool timed);
		void PurchaseItemWithValue(string itemId, float price, string currency);
	}

	/// Base of the game's analytics: one instance made on first use, with the service's logger and the
	/// parameters every event starts from.
	public abstract class AnalyticsBase<T> where T : AnalyticsBase<T>, new()
	{
		static T _instance;
		IAnalyticsLogger _logger;

		public static T Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new T();
					_instance._logger = _instance.CreateLogger();
					Debug.Log("[analytics] started: key " + _instance.RequestApiKey() + ", version " + _instance.RequestAppVersion());
				}
				return _instance;
			}
		}

		public IAnalyticsLogger Logger { get { return _logger; } }

		/// A new dictionary each time: the caller adds the event's own parameters to it.
		public Dictionary<string, object> BaseDictionary { get { return CreateBaseDictionary(); } }

		protected abstract string RequestApiKey();
		protected abstract IAnalyticsLogger CreateLogger();
		protected abstract Dictionary<string, object> CreateBaseDictionary();
		protected abstract string RequestAppVersion();

		/// Logs the event only the first time for this key, in this run or any before.
		public void LogSingleTimeEvent(string eventId, string onceKey, Dictionary<string, object> parameters)
		{
			if (PlayerPrefs.GetInt(onceKey, 0) != 0)
			{
				return;
			}
			PlayerPrefs.SetInt(onceKey, 1);
			PlayerPrefs.Save();
			Logger.LogEvent(eventId, parameters, false);
		}
	}
}
