// Stand-in for the ad SDKs' native side (shared by the ad stand-ins in this folder): the clock that plays ads. A
// hidden "[ads stand-in]" object (DontDestroyOnLoad) runs each delayed step on the engine's frames, in unscaled
// time, so ads also end while the game is paused. Written for this project from how the game's scripts call it.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace AdStandIns
{
	internal sealed class Ticket
	{
		internal bool cancelled, done;
		internal AdRunner host;
	}

	internal static class AdClock
	{
		internal const float LoadTime = 0.1f;
		internal const float ShowTime = 0.5f;
		internal const string HostName = "[ads stand-in]";
		static AdRunner _runner;

		internal static void Log(string message) { Debug.Log("[ads stand-in] " + message); }

		internal static Ticket After(float seconds, Action action)
		{
			var t = new Ticket { host = Runner() };
			t.host.StartCoroutine(Wait(Time.unscaledTime + seconds, action, t));
			return t;
		}

		// True while the step still waits (a reset engine that destroyed the host ends it).
		internal static bool Busy(Ticket t) { return t != null && !t.done && !t.cancelled && t.host != null; }

		internal static void Raise(Action action)
		{
			if (action == null) return;
			try { action(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		static IEnumerator Wait(float at, Action action, Ticket t)
		{
			while (Time.unscaledTime < at && !t.cancelled) yield return null;
			if (t.cancelled) yield break;
			t.done = true;
			Raise(action);
		}

		static AdRunner Runner()
		{
			if (_runner == null || !Engine.LiveObjects().Any(g => ReferenceEquals(g, _runner.gameObject)))
			{
				var go = new GameObject(HostName);
				UnityEngine.Object.DontDestroyOnLoad(go);
				_runner = go.AddComponent<AdRunner>();
			}
			return _runner;
		}
	}

	internal sealed class AdRunner : MonoBehaviour { }
}
