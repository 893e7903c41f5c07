using System;

// A one-shot latch: the first time its condition holds it turns Activated and raises ResultEvent; Reset arms it again.
public class TriggerHelper
{
    public Action ResultEvent;

    public bool Activated { get; private set; }

    public void CheckCondition(bool condition)
    {
        if (!condition || Activated)
        {
            return;
        }

        Activated = true;
        if (ResultEvent != null)
        {
            ResultEvent();
        }
    }

    public void Reset()
    {
        Activated = false;
    }
}
