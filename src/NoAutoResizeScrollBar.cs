/*
 * Scroll bar that, when its foreground has a collider on a separate object, hooks press and drag
 * handlers to that object and turns off automatic resizing of its box collider.
 */
using UnityEngine;

public class NoAutoResizeScrollBar : UIScrollBar
{
    protected override void OnStart()
    {
        base.OnStart();

        if (mFG != null && mFG.collider != null && mFG.gameObject != gameObject)
        {
            UIEventListener listener = UIEventListener.Get(mFG.gameObject);
            listener.onPress += OnPressForeground;
            listener.onDrag += OnDragForeground;
            mFG.autoResizeBoxCollider = false;
        }
    }
}
