/*
 * Warning screen that writes a countdown value into a localized format string fetched once in
 * Awake.
 */
using UnityEngine;

public class WarningOutOfBounds : UIScreen
{
    [SerializeField] private UILabel _countDown;
    private string text;

    private void Awake()
    {
        text = Localization.Get("HudOutOfBoundsTime");
    }

    public void SetCountDownValue(int value)
    {
        _countDown.text = string.Format(text, value);
    }
}
