/*
 * Base screen that shows and hides its GameObject, optionally running its children's NGUI tweens
 * forward on show and in reverse on hide. A count of running tweens, lowered by TweenFinished,
 * decides when every animation is done. At that point EventAllAnimationsFinished fires and, during
 * a hide, the object is deactivated.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public abstract class UIScreen : MonoBehaviour 
{
    [SerializeField] private bool animate = false;

    public System.Action<UIScreen> EventAllAnimationsFinished;

    private bool _dismissing = false;

    public bool Dismissing 
    {
        get 
        {
            return _dismissing;
        }
    }

    private int _activeTweeners = 0;

    /// <summary>
    /// Yields at most one tweener per direct child: the first one GetComponentInChildren finds on
    /// that child or below it. The children are walked again on every enumeration.
    /// </summary>
    private IEnumerable<UITweener> Tweeners 
    {
        get 
        {
            int childCount = transform.childCount;
            for(int k = 0; k < childCount; k++)
            {
                UITweener tweener = transform.GetChild(k).GetComponentInChildren<UITweener>();
                if(tweener != null)
                    yield return tweener;
            }
        }
    }

    public virtual void Show() 
    {
        gameObject.SetActive(true);

        if (animate)
        {
            _dismissing = false;
            _activeTweeners = 0;

            foreach (UITweener tweener in Tweeners)
            {
                // Removing before adding keeps one TweenFinished subscription per tweener, so
                // repeated Show calls cannot lower the count twice for one finish. The first
                // PlayForward sets the direction, so ResetToBeginning rewinds to the forward
                // start.
                EventDelegate.Remove(tweener.onFinished, TweenFinished);
                tweener.PlayForward();
                tweener.ResetToBeginning();
                EventDelegate.Add(tweener.onFinished, TweenFinished);
                _activeTweeners++;
                tweener.PlayForward();
            }
        }
	}

    public bool IsActive() 
    {
        // Also true while an animated hide is still pending.
        return this.gameObject.activeInHierarchy || _dismissing;
    }

    public virtual void Hide() 
    {
        _dismissing = true;
        _activeTweeners = 0;

        if (animate && this.gameObject.activeInHierarchy)
        {
            foreach(UITweener tweener in Tweeners)
            {
                EventDelegate.Remove(tweener.onFinished, TweenFinished);
                tweener.PlayReverse();
                tweener.ResetToBeginning();
                EventDelegate.Add(tweener.onFinished, TweenFinished);
                _activeTweeners++;
                tweener.PlayReverse();
            }
        }

        // If no tween started (animate off, already inactive, or no tweeners), the screen hides at
        // once and the event fires synchronously.
        if (_activeTweeners == 0)
        {
            _dismissing = false;
            gameObject.SetActive(false);

            if (EventAllAnimationsFinished != null)
            {
                EventAllAnimationsFinished(this);
            }
        }
    }

    private void TweenFinished()
    {
        // For example, three tweeners set the count to 3, and the third finish reaches 0. The
        // event fires after a show or a hide, but only a hide deactivates.
        if (--_activeTweeners == 0)
        {
            if (EventAllAnimationsFinished != null)
            {
                EventAllAnimationsFinished(this);
            }

            if (_dismissing)
            {
                _dismissing = false;
                gameObject.SetActive(false);
            }
        }
    }
}
