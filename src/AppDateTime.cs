using System;
using UnityEngine;

/// The date and time by the server's clock, once the remote config has told it.
public static class AppDateTime
{
	static DateTime? _serverTime;
	static float _receivedAt;

	public static bool Validated { get { return _serverTime.HasValue; } }

	/// The server's time plus what has passed since it came; this machine's clock until then.
	public static DateTime UtcNow
	{
		get { return _serverTime.HasValue ? _serverTime.Value.AddSeconds(Time.realtimeSinceStartup - _receivedAt) : DateTime.UtcNow; }
	}

	public static void Follow(RemoteConfig remoteConfig)
	{
		_serverTime = null;
		remoteConfig.ServerDateTimeUpdated += () =>
		{
			_serverTime = remoteConfig.ServerDateTime;
			_receivedAt = Time.realtimeSinceStartup;
		};
	}
}
