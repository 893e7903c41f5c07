// Stand-in for the NGUI library: the controls UIButton, UIToggle, UIProgressBar, UIScrollBar, UIKeyBinding and UIEventListener. Written for this project from how the game's scripts call it.
using System.Collections.Generic;
using UnityEngine;

[StandInAutoFill]
public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	[SerializeField] private bool mClickable = true;

	// False when the component is disabled or the button was switched off; NGUI then turns its
	// collider off, so taps no longer reach the object (see UICamera.Click).
	public bool isEnabled
	{
		get { return enabled && mClickable; }
		set { mClickable = value; }
	}

	internal bool blocksTaps
	{
		get { return !mClickable; }
	}

	void OnClick()
	{
		if (isEnabled) EventDelegate.Execute(onClick);
	}
}

[StandInAutoFill]
public class UIToggle : MonoBehaviour
{
	public static UIToggle current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] private bool mValue;

	public bool value
	{
		get { return mValue; }
		set
		{
			if (mValue == value) return;
			mValue = value;
			UIToggle previous = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = previous; }
		}
	}

	void OnClick()
	{
		if (enabled) value = !value;
	}
}

[StandInAutoFill]
public class UIProgressBar : MonoBehaviour
{
	public delegate void OnDragFinished();

	public List<EventDelegate> onChange = new List<EventDelegate>();
	public OnDragFinished onDragFinished;
	public int numberOfSteps;

	[SerializeField] protected UIWidget mFG;
	[SerializeField] protected float mValue = 1f;

	public float value
	{
		get
		{
			if (numberOfSteps > 1) return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return mValue;
		}
		set
		{
			float clamped = Mathf.Clamp01(value);
			if (clamped == mValue) return;
			mValue = clamped;
			EventDelegate.Execute(onChange);
		}
	}

	protected void Start()
	{
		OnStart();
	}

	protected virtual void OnStart() { }

	// A drag moves the value by the drag's share of the bar's length: the widget on the bar's own
	// object (its background) or else the foreground, along its longer side.
	protected void OnDragForeground(GameObject go, Vector2 delta)
	{
		UIWidget track = GetComponent<UIWidget>();
		if (track == null) track = mFG;
		if (track == null) return;
		bool vertical = track.height > track.width;
		float length = Mathf.Max(1f, vertical ? track.height : track.width);
		value = mValue + (vertical ? delta.y : delta.x) / length;
	}

	protected void OnPressForeground(GameObject go, bool isPressed)
	{
		if (!isPressed && onDragFinished != null) onDragFinished();
	}
}

public class UIScrollBar : UIProgressBar { }

// A key press acts as a tap on this object.
public class UIKeyBinding : MonoBehaviour
{
	public KeyCode keyCode = KeyCode.None;

	void Update()
	{
		if (keyCode != KeyCode.None && Input.GetKeyDown(keyCode)) UICamera.Click(gameObject);
	}
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	public VoidDelegate onClick;
	public BoolDelegate onPress;
	public VectorDelegate onDrag;

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}

	void OnClick()
	{
		if (onClick != null) onClick(gameObject);
	}

	void OnPress(bool isPressed)
	{
		if (onPress != null) onPress(gameObject, isPressed);
	}

	void OnDrag(Vector2 delta)
	{
		if (onDrag != null) onDrag(gameObject, delta);
	}
}
