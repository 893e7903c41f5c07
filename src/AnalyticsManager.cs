using Framework;
using UnityEngine;

/// <summary>
/// AnalyticsManager is used to expose on-demand analytics services.
/// </summary>
public class AnalyticsManager : MonoBehaviour {

	/// <summary>
	/// Remote configuration of the analytics manager.
	/// </summary>
	protected class AnalyticsConfig {
		public bool TopazAndroidEnabled = true;

		public static readonly AnalyticsConfig Default = new AnalyticsConfig();
	}

	private AnalyticsConfig GetConfig() {
		return App.RemoteConfig.Get<AnalyticsConfig>("Analytics") ?? AnalyticsConfig.Default;
	}

	public bool IsTopazAndroidEnabled { get {
		return GetConfig().TopazAndroidEnabled;
		}
	}
}
