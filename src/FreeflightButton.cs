/*
 * Locks or unlocks the free-flight entry by comparing the user's total stars with a required
 * count, shows that count and the user's balloon total, and on click raises EventSelected with the
 * free-flight mission only while the locked group is hidden.
 */
using UnityEngine;
using System;

public class FreeflightButton : MonoBehaviour
{
    [SerializeField]
    private UILabel _starsNeededlabel;
	[SerializeField]
	private UILabel _ballonCountlabel;

    [SerializeField]
    private GameObject _lockedGroup;

    [SerializeField]
    private MissionData _freeFlightMission;

    public System.Action<MissionData> EventSelected;

    public void Setup(int starsNeeded)
    {
        _starsNeededlabel.text = starsNeeded.ToString();
        _lockedGroup.SetActive(App.User.TotalStars() < starsNeeded);
		
	    _ballonCountlabel.text = App.User.TotalLoons.ToString();
    }

    public void OnClick()
    {
        if (!_lockedGroup.activeInHierarchy && EventSelected != null)
        {
            EventSelected(_freeFlightMission);
        }
    }
}
