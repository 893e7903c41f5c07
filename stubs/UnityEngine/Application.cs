// Stand-in for the Unity engine: Application (data folder chosen by a setting, scenes, Quit and OpenURL
// recorded), PlayerPrefs (saved to a file in the data folder) and Debug (to the console).
// Written for this project from how the game's scripts call it.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	/// <summary>
	/// Application, PlayerPrefs and Debug keep their state in static fields. The data folder comes
	/// from GAME_DATA_DIR, else ~/.game-data. PlayerPrefs load lazily from a JSON file in that
	/// folder. OpenURL and Quit only record that they were called.
	/// </summary>
	public static class Application
	{
		static string _dataFolder;

		/// The folder that holds saves and PlayerPrefs: the GAME_DATA_DIR setting, else ~/.game-data.
		public static string dataFolder
		{
			get
			{
				if (_dataFolder == null)
				{
					string setting = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
					_dataFolder = !string.IsNullOrEmpty(setting) ? setting
						: Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");
				}
				return _dataFolder;
			}
			set
			{
				_dataFolder = value;
				PlayerPrefs.Reload();
			}
		}

		public static string persistentDataPath { get { return Directory.CreateDirectory(dataFolder).FullName; } }
		public static string temporaryCachePath { get { return Directory.CreateDirectory(Path.Combine(dataFolder, "cache")).FullName; } }

		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate { get; set; } = -1;
		public static string loadedLevelName { get; internal set; }

		/// What OpenURL was asked to open, in order.
		public static readonly List<string> OpenedUrls = new List<string>();
		public static bool quitRequested { get; private set; }

		public static void LoadLevel(string name) { Engine.RequestScene(name); }

		public static void OpenURL(string url)
		{
			OpenedUrls.Add(url);
			Debug.Log("Application.OpenURL: " + url);
		}

		public static void Quit()
		{
			// The process keeps running, unlike a Unity player, which closes: Quit sends
			// OnApplicationQuit once, saves PlayerPrefs and sets quitRequested, and Engine.Run
			// then stops stepping frames.
			if (quitRequested) return;
			quitRequested = true;
			Engine.SendAll("OnApplicationQuit");
			PlayerPrefs.Save();
		}

		internal static void Reset()
		{
			quitRequested = false;
			OpenedUrls.Clear();
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> _values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (_values == null)
				{
					_values = File.Exists(FilePath)
						? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
						: new Dictionary<string, object>();
				}
				return _values;
			}
		}

		internal static void Reload() { _values = null; }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void SetInt(string key, int value) { Values[key] = (long)value; }
		public static void SetFloat(string key, float value) { Values[key] = (double)value; }
		public static void SetString(string key, string value) { Values[key] = value; }

		public static int GetInt(string key, int defaultValue = 0)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is long l ? (int)l : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is double d ? (float)d : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string s ? s : defaultValue;
		}

		public static void Save()
		{
			if (_values != null) File.WriteAllText(FilePath, JsonConvert.SerializeObject(_values, Formatting.Indented));
		}
	}

	public enum LogType { Error, Warning, Log, Exception }

	public static class Debug
	{
		/// Every line logged, for the host and the tests to read.
		public static event Action<string, LogType> Logged;

		static void Write(object message, LogType type)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
			Logged?.Invoke(text, type);
		}

		public static void Log(object message) { Write(message, LogType.Log); }
		public static void LogWarning(object message) { Write(message, LogType.Warning); }
		public static void LogError(object message) { Write(message, LogType.Error); }

		public static void LogException(Exception exception)
		{
			Engine.Exceptions.Add(exception);
			Write(exception, LogType.Exception);
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}
}
