// Stand-in for the NGUI library: UIScrollView and UICenterOnChild, a horizontal list moved by offsetting its transform. Written for this project from how the game's scripts call it.
using UnityEngine;

// The view is the screen area of the UIRoot above (its height and the screen's aspect), centred
// where the scroll view first stood; the content is the scroll view's active children, each
// spanning its own widget's width around its position.
[StandInAutoFill]
public class UIScrollView : MonoBehaviour
{
	public UIProgressBar horizontalScrollBar;
	public bool disableDragIfFits;

	private Vector3 mStartPos;
	private bool mHasStart;
	private bool mIgnoreCallbacks;

	internal Vector3 startPosition
	{
		get
		{
			if (!mHasStart)
			{
				mStartPos = transform.localPosition;
				mHasStart = true;
			}
			return mStartPos;
		}
	}

	public bool shouldMoveHorizontally
	{
		get
		{
			float min, max;
			ContentExtent(out min, out max);
			return max - min > ViewWidth();
		}
	}

	protected void Awake()
	{
		mStartPos = transform.localPosition;
		mHasStart = true;
	}

	protected void Start()
	{
		if (horizontalScrollBar != null) EventDelegate.Add(horizontalScrollBar.onChange, OnScrollBar);
		UpdateScrollbars();
	}

	public void ResetPosition()
	{
		SetDragAmount(0f, 0f, true);
	}

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition = transform.localPosition + relative;
		UpdateScrollbars();
	}

	// 0 puts the content's left edge on the view's left edge, 1 its right edge on the right edge.
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		float from, to;
		OffsetRange(out from, out to);
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(startPosition.x + Mathf.Lerp(from, to, x), pos.y, pos.z);
		if (updateScrollbars) UpdateScrollbars();
	}

	internal void UpdateScrollbars()
	{
		if (horizontalScrollBar == null) return;
		float from, to;
		OffsetRange(out from, out to);
		if (from <= to) return;
		float offset = transform.localPosition.x - startPosition.x;
		mIgnoreCallbacks = true;
		try { horizontalScrollBar.value = (from - offset) / (from - to); }
		finally { mIgnoreCallbacks = false; }
	}

	private void OnScrollBar()
	{
		if (!mIgnoreCallbacks && shouldMoveHorizontally) SetDragAmount(horizontalScrollBar.value, 0f, false);
	}

	private void OffsetRange(out float from, out float to)
	{
		float min, max;
		ContentExtent(out min, out max);
		float half = ViewWidth() * 0.5f;
		from = -half - min;
		to = half - max;
	}

	private void ContentExtent(out float min, out float max)
	{
		min = 0f;
		max = 0f;
		bool any = false;
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeSelf) continue;
			if (horizontalScrollBar != null && child == horizontalScrollBar.transform) continue;
			UIWidget widget = child.GetComponent<UIWidget>();
			float half = widget != null ? widget.width * 0.5f * child.localScale.x : 0f;
			float x = child.localPosition.x;
			min = any ? Mathf.Min(min, x - half) : x - half;
			max = any ? Mathf.Max(max, x + half) : x + half;
			any = true;
		}
	}

	private float ViewWidth()
	{
		UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
		if (root == null || Screen.height <= 0) return Screen.width;
		return (float)root.activeHeight * Screen.width / Screen.height;
	}
}

// Centring happens at once, so onFinished is called before CenterOn returns.
[StandInAutoFill]
public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnFinished();

	public OnFinished onFinished;

	private GameObject mCentered;

	public GameObject centeredObject
	{
		get { return mCentered; }
	}

	public void CenterOn(Transform target)
	{
		UIScrollView view = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (view == null || target == null) return;

		// The target's x in the scroll view's own space.
		float x = 0f;
		for (Transform t = target; t != null && t != view.transform; t = t.parent)
		{
			x = t.localPosition.x + x * t.localScale.x;
		}

		Vector3 pos = view.transform.localPosition;
		view.transform.localPosition = new Vector3(view.startPosition.x - x, pos.y, pos.z);
		view.UpdateScrollbars();
		mCentered = target.gameObject;
		if (onFinished != null) onFinished();
	}
}
