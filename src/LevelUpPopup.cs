using System;
using UnityEngine;

// Tells the player's new level; Close (its button) hides it and raises EventPopUpClosed.
public class LevelUpPopup : UIScreen
{
    [SerializeField]
    private UILabel _levelLabel;

    public Action EventPopUpClosed;

    public override void Show()
    {
        _levelLabel.text = App.User.Level.ToString();
        base.Show();
    }

    public void Close()
    {
        Hide();
        if (EventPopUpClosed != null)
        {
            EventPopUpClosed();
        }
    }
}
