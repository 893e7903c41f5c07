// Stand-in for the Topaz Android analytics service: it records each event with its parameters and prints it
// ("[analytics] id {k=v,...}"). It implements the game's Framework.IAnalyticsLogger, so Game.csproj compiles
// this folder.
// Written for this project from how the game's scripts call it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TopazAndroidAnalyticsLogger : Framework.IAnalyticsLogger
{
	public class Event
	{
		public string Id;
		public Dictionary<string, object> Parameters;
	}

	/// Every event logged in this run, in order.
	public static readonly List<Event> Recorded = new List<Event>();

	public bool IsSmart { get { return false; } }

	public void LogEvent(string eventId, bool timed)
	{
		LogEvent(eventId, null, timed);
	}

	public void LogEvent(string eventId, Dictionary<string, object> parameters, bool timed)
	{
		var copy = parameters == null ? new Dictionary<string, object>() : new Dictionary<string, object>(parameters);
		Recorded.Add(new Event { Id = eventId, Parameters = copy });
		Debug.Log("[analytics] " + eventId + " {" + string.Join(",", copy.Select(p => p.Key + "=" + p.Value)) + "}");
	}

	public void PurchaseItemWithValue(string itemId, float price, string currency)
	{
		LogEvent("purchase", new Dictionary<string, object> { { "item", itemId }, { "price", price }, { "currency", currency } }, false);
	}
}
