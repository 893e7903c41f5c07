/*
 * Simulates per-airplane bundle downloads. Request starts a coroutine on the host MonoBehaviour
 * that advances a cached per-UniqueId state each frame until it reaches the bundle size. Readiness
 * is then kept in PlayerPrefs, which IsReady and GetAirplaneState read. LoadManifest only sets a
 * flag and raises EventManifestSet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// The airplanes' asset bundles, fetched from the local catalog: a built-in airplane is always ready,
/// another is ready once requested and copied, which is remembered across runs.
public class Bundles
{
	public class AirplaneBundleState
	{
		public enum Status
		{
			ErrorNoInternetConnection = -2,
			ErrorDownload = -1,
			LoadingFromCatalog = 0,
			Downloading = 1,
			Ready = 2,
		}

		public Status CurrentStatus;
		public long ReadySize;
		public long TotalSize;

		/// <summary>
		/// Gives 0 when TotalSize is 0 or less, avoiding a division by zero; 1,000,000 of 4,000,000
		/// bytes gives 0.25.
		/// </summary>
		public float Progress { get { return TotalSize <= 0 ? 0 : (float)ReadySize / TotalSize; } }
	}

	/// Bytes the catalog copies per second of game time.
	const long BytesPerSecond = 4000000;

	readonly MonoBehaviour _host;
	readonly Dictionary<string, AirplaneBundleState> _states = new Dictionary<string, AirplaneBundleState>();

	public event Action EventManifestSet;
	public event Action<string> EventFinishedRequest;

	public Bundles(MonoBehaviour host)
	{
		_host = host;
	}

	public bool ManifestLoaded { get; private set; }

	/// Reads the catalog's manifest: which bundles it has.
	public void LoadManifest()
	{
		ManifestLoaded = true;
		if (EventManifestSet != null)
		{
			EventManifestSet();
		}
	}

	static string PrefsKey(AirplaneData airplane) { return "Bundles.Ready." + airplane.UniqueId; }

	public bool IsReady(AirplaneData airplane)
	{
		// GetInt returns 0 for a missing key, so an airplane never copied is not ready.
		return airplane.BuiltIn || PlayerPrefs.GetInt(PrefsKey(airplane)) == 1;
	}

	public AirplaneBundleState GetAirplaneState(AirplaneData airplane)
	{
		AirplaneBundleState state;
		// The state is made once per UniqueId and cached; a ready airplane starts with ReadySize
		// equal to TotalSize.
		if (!_states.TryGetValue(airplane.UniqueId, out state))
		{
			state = new AirplaneBundleState { TotalSize = airplane.BundleSize };
			if (IsReady(airplane))
			{
				state.CurrentStatus = AirplaneBundleState.Status.Ready;
				state.ReadySize = state.TotalSize;
			}
			_states[airplane.UniqueId] = state;
		}
		return state;
	}

	public void Request(AirplaneData airplane)
	{
		AirplaneBundleState state = GetAirplaneState(airplane);
		// A request while one runs is ignored, so one state never gets two coroutines.
		if (IsReady(airplane) || state.CurrentStatus == AirplaneBundleState.Status.Downloading)
		{
			return;
		}
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			// The error status stays until a later Request tries again.
			state.CurrentStatus = AirplaneBundleState.Status.ErrorNoInternetConnection;
			return;
		}
		state.CurrentStatus = AirplaneBundleState.Status.Downloading;
		state.ReadySize = 0;
		_host.StartCoroutine(Download(airplane, state));
	}

	IEnumerator Download(AirplaneData airplane, AirplaneBundleState state)
	{
		while (state.ReadySize < state.TotalSize)
		{
			yield return null;
			// Unscaled time keeps the copy going while the game is paused; a 1/60 s frame adds
			// about 66,666 bytes, and Min stops it at TotalSize.
			state.ReadySize = Math.Min(state.TotalSize, state.ReadySize + (long)(BytesPerSecond * Time.unscaledDeltaTime));
		}
		PlayerPrefs.SetInt(PrefsKey(airplane), 1);
		PlayerPrefs.Save();
		state.CurrentStatus = AirplaneBundleState.Status.Ready;
		if (EventFinishedRequest != null)
		{
			// The event passes the asset's name, not its UniqueId.
			EventFinishedRequest(airplane.name);
		}
	}
}
