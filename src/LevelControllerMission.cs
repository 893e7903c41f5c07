using UnityEngine;

public partial class LevelController
{
    // The mission's last objective is done: its stars (the first for winning, the second for a collected
    // star, the third for all of the scene's stars), the XP before the coins (Win marks the XP as awarded),
    // the regions it unlocks, the save, the analytics, then the closing cutscene and the results.
    private void MissionCompleted()
    {
        _altitudeCheck = false;
        _turbulence = false;
        _crosswind = false;
        _currentObjective = null;
        _airplaneTracker = null;
        BackToBounds();
        _radio.Clear();
        if (_missionController.LoudWindSound)
        {
            _strongWindAudio.Stop();
        }

        TipSystemManager.Hide("SlowDown", 0f);
        TipSystemManager.Hide("WheelBrake", 0f);

        MissionData level = App.User.Regions.SelectedLevel as MissionData;
        bool star2 = _collectedStars > 0;
        bool star3 = star2 && _collectedStars >= _missionController.StarCount;

        int previousXP = App.User.XP;
        int xpReward = ApplyXpReward();
        int reward = ApplyReward(true, star2, star3);

        // ApplyReward pays the fixed part: the stars' coins and the video bonus are paid here.
        int videoReward = App.User.VideoRewardAvailable ? Mathf.RoundToInt(reward * App.Ads.VideoBonusPercentage) : 0;
        App.User.SoftCurrency += reward - level.FixedReward + videoReward;
        App.User.VideoRewardAvailable = false;
        App.User.HasCompletedMission = true;
        Analytics.CurrencyVariation("MissionReward", null, reward + videoReward);

        CheckRegionUnlocked();
        App.SaveGame();
        Analytics.WinLevel(App.LastPlayedLevel.Level, 1 + (star2 ? 1 : 0) + (star3 ? 1 : 0), _usedRetrys);

        if (_missionController.EndCutseneCameraPosition == null)
        {
            ShowHome();
        }

        StartCoroutine(EndMissionCutscene(true, star2, star3, reward, videoReward, previousXP, xpReward));
    }
}
