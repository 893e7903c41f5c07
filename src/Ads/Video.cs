/*
 * Base contract for video ad networks: plain and incentivized playback plus readiness checks. Each
 * subclass supplies its Config, whose Default leaves Enabled false.
 */
using System;
using UnityEngine;

namespace Ads
{
	public abstract partial class Video : MonoBehaviour
	{
		abstract protected Config GetConfig();

		public abstract void Show();
		public abstract bool IsReady();
		
		public abstract bool SupportsIncentivized { get; }
		public abstract void ShowIncentivized(Action<bool> completed);
		public abstract bool IsIncentivizedReady();
	}
}
