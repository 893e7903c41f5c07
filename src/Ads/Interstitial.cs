/*
 * Base for interstitial providers. Each subclass supplies its remote Config, and Priority and
 * Enabled read it on every access, so a changed remote value applies at once.
 */
using UnityEngine;

namespace Ads
{
	public abstract class Interstitial : MonoBehaviour
	{
		protected class Config
		{
			public static readonly Config Default = new Config();
			public int Priority;
			public bool Enabled;
		}

		public int Priority { get { return GetConfig().Priority; } }
		public bool Enabled	{ get { return enabled && GetConfig().Enabled; } }

		protected abstract Config GetConfig();
		public abstract void Cache(string location);
		public abstract void Show(string location);
		public abstract bool IsReady(string location);
	}
}
