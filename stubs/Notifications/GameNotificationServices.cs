// Stand-in for the local notifications plugin (GameNotificationServices): it keeps what is scheduled, drops
// what is cancelled and prints each step. Nothing reaches a device. Written for this project from how the
// game's scripts call it.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GameNotificationServices
{
	public class GameNotification
	{
		public readonly int id;
		public readonly int type;
		public DateTime fireUTCDate;
		public int badgeCount;
		public string alertBody;

		public GameNotification(int id, int type)
		{
			this.id = id;
			this.type = type;
		}
	}

	/// The notifications waiting to fire, in the order they were scheduled.
	public static readonly List<GameNotification> Scheduled = new List<GameNotification>();

	public static bool Registered { get; private set; }

	public static void RegisterForNotifications()
	{
		Registered = true;
		Debug.Log("[notifications] registered");
	}

	public static void ScheduleLocalNotification(GameNotification notification)
	{
		Scheduled.Add(notification);
		Debug.Log(string.Format("[notifications] scheduled #{0} type {1} at {2:u} badge {3}: {4}", notification.id, notification.type, notification.fireUTCDate, notification.badgeCount, notification.alertBody));
	}

	public static void CancelAllLocalNotifications()
	{
		if (Scheduled.Count > 0)
		{
			Debug.Log("[notifications] cancelled " + Scheduled.Count);
		}
		Scheduled.Clear();
	}

	/// Clears the ones already delivered: none are, off a device.
	public static void ClearLocalNotifications()
	{
	}
}
