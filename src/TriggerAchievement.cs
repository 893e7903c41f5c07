/*
 * Registers its achievement with value 100 the first time any collider leaves this trigger,
 * without checking tags; later exits do nothing.
 */
using UnityEngine;

public class TriggerAchievement : MonoBehaviour {

    [SerializeField] private Social.AchievementManager.AchievementType _achievement;

    private bool _registered;

    void OnTriggerExit(Collider other)
    {
        if (!_registered)
        {
            _registered = true;
            App.Achievements.RegisterAchievement(_achievement, 100);
        }
    }
}
