// Stand-in for the NGUI library: UIRoot, the top of a user interface, and its broadcast to every root. Written for this project from how the game's scripts call it.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();

	// The height of the screen in UI units.
	public int manualHeight = 720;

	public int activeHeight
	{
		get { return manualHeight; }
	}

	public static void Broadcast(string funcName)
	{
		foreach (UIRoot root in list.ToArray())
		{
			if (root != null) root.BroadcastMessage(funcName, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnEnable()
	{
		if (!list.Contains(this)) list.Add(this);
	}

	void OnDisable()
	{
		list.Remove(this);
	}
}
