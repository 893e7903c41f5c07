using System;
using UnityEngine;

/// A touch area: NGUI's drags on it become moves the hangar camera follows.
public class TouchController : MonoBehaviour
{
	public event Action<Vector2> EventTouchMoved;

	void OnDrag(Vector2 delta)
	{
		if (EventTouchMoved != null)
		{
			EventTouchMoved(delta);
		}
	}
}
