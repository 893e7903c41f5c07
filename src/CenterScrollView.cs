/*
 * Resets its UIScrollView 0.1 s after Start, moves a horizontally scrollable view to its left end,
 * and turns off dragging when the content fits.
 */
using UnityEngine;

public class CenterScrollView : MonoBehaviour 
{
	void Start()
	{
		// Invoke finds the method by name, so renaming SetUpScrollView means updating this string.
		Invoke("SetUpScrollView", 0.1f);
	}
	
	private void SetUpScrollView()
	{
		UIScrollView scroll = this.gameObject.GetComponent<UIScrollView>();
		scroll.ResetPosition();
			
		if (scroll.shouldMoveHorizontally)
		{
			scroll.horizontalScrollBar.value = 0f;
		}
		
		scroll.disableDragIfFits = true;
	}
}
