/*
 * Base contract for banner networks. Enabled requires both the component to be enabled and the
 * remote Config to allow it; Config's Default is disabled with priority 0.
 */
using System;
using UnityEngine;

namespace  Ads
{
	public abstract class Banner : MonoBehaviour
	{
		protected class Config
		{
			public bool Enabled;
			public int Priority;
			
			public static readonly Config Default = new Config();
		}

		abstract protected Config GetConfig();
		
		public int Priority => GetConfig().Priority;
		public bool Enabled => enabled && GetConfig().Enabled;

		public abstract void Show(System.Action<bool> callback);
		abstract public void Hide();
	}
}
