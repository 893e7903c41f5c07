using System;
using UnityEngine;

// The won mission's results: the stars, the coins and the video bonus, the XP gained and the level bar; a
// level-up popup over it when the XP crossed a level. Continue (its button) raises EventContinue.
public class MissionCompleteScreen : UIScreen
{
    [SerializeField]
    private GameObject _star1;

    [SerializeField]
    private GameObject _star2;

    [SerializeField]
    private GameObject _star3;

    [SerializeField]
    private UILabel _rewardLabel;

    [SerializeField]
    private UILabel _videoRewardLabel;

    [SerializeField]
    private UILabel _xpLabel;

    [SerializeField]
    private UILabel _levelLabel;

    [SerializeField]
    private UIProgressBar _xpBar;

    [SerializeField]
    private LevelUpPopup _levelUpPopup;

    public Action EventContinue;

    public void Show(bool star1, bool star2, bool star3, int reward, int videoReward, int previousXP, int xpReward)
    {
        _star1.SetActive(star1);
        _star2.SetActive(star2);
        _star3.SetActive(star3);
        _rewardLabel.text = string.Format("{0:N0}", reward);
        _videoRewardLabel.text = string.Format("+{0:N0}", videoReward);
        _videoRewardLabel.gameObject.SetActive(videoReward > 0);

        int xp = previousXP + xpReward;
        _xpLabel.text = "+" + xpReward + " [2CAAD4]XP[-]";
        _levelLabel.text = (1 + xp / User.XpPerLevel).ToString();
        _xpBar.value = (float)(xp % User.XpPerLevel) / User.XpPerLevel;

        base.Show();
        if (_levelUpPopup != null && xp / User.XpPerLevel > previousXP / User.XpPerLevel)
        {
            _levelUpPopup.Show();
        }
    }

    public void Continue()
    {
        if (EventContinue != null)
        {
            EventContinue();
        }
    }
}
