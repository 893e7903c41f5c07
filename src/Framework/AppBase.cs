using UnityEngine;

namespace Framework
{
	/// The build's identity, a data asset at Resources/BuildInfo.
	public class BuildInfo : ScriptableObject
	{
		public string AppVersion;
		public string BuildNumber;
		public string iPhoneBundleIdentifier;
	}

	/// Base of the game's App: the singleton that lives across scenes and knows the build.
	public abstract class AppBase<T> : Singleton<T> where T : AppBase<T>
	{
		static BuildInfo _buildInfo;

		public static BuildInfo BuildInfo
		{
			get { return _buildInfo ?? (_buildInfo = Resources.Load<BuildInfo>("BuildInfo")); }
		}

		protected override void Awake()
		{
			base.Awake();
			if (Instance == this) DontDestroyOnLoad(gameObject);
		}
	}
}
