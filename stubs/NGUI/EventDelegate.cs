// Stand-in for the NGUI library: EventDelegate, the callback lists of buttons, toggles, bars and tweens. Written for this project from how the game's scripts call it.
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	private readonly Callback mCallback;

	public EventDelegate(Callback call)
	{
		mCallback = call;
	}

	public void Execute()
	{
		if (mCallback == null) return;
		// A callback whose component or object has been destroyed is skipped.
		UnityEngine.Object target = mCallback.Target as UnityEngine.Object;
		if ((object)target != null && target == null) return;
		mCallback();
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null || list.Count == 0) return;
		// A callback may add or remove entries; run those present at the start and still listed.
		foreach (EventDelegate del in list.ToArray())
		{
			if (list.Contains(del)) del.Execute();
		}
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		if (list == null || callback == null) return null;
		foreach (EventDelegate del in list)
		{
			if (Equals(del.mCallback, callback)) return del;
		}
		EventDelegate added = new EventDelegate(callback);
		list.Add(added);
		return added;
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		for (int i = 0; i < list.Count; i++)
		{
			if (Equals(list[i].mCallback, callback))
			{
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}
}
