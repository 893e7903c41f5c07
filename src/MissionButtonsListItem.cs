using System;
using UnityEngine;

/// A region's page in mission select: its title, lock, missions (one button each, made from a template,
/// with stars and lock) and free-flight button. A mission picked opens the briefing over the list.
public class MissionButtonsListItem : MonoBehaviour
{
	[SerializeField] private UILabel _title;
	[SerializeField] private UILabel _starsLabel;
	[SerializeField] private GameObject _lockedGroup;
	[SerializeField] private UILabel _starsNeededLabel;
	[SerializeField] private MissionButton _missionButton;
	[SerializeField] private float _missionSpacing = 160;
	[SerializeField] private FreeflightButton _freeflightButton;
	[SerializeField] private GameObject _unlockFeedback;

	RegionData _region;

	public event Action<MissionData> EventFreeFlightSelected;

	public void Setup(RegionData region)
	{
		_region = region;
		name = "Region" + region.Number;
		_title.text = region.Title;
		_lockedGroup.SetActive(!region.IsUnlocked);
		_starsNeededLabel.text = region.StarsNeeded.ToString();
		_unlockFeedback.SetActive(false);
		_missionButton.gameObject.SetActive(false);

		int stars = 0;
		bool locked = !region.IsUnlocked;
		for (int i = 0; i < region.Levels.Count; i++)
		{
			var mission = region.Levels[i] as MissionData;
			stars += region.Levels[i].NumberOfStars;
			if (mission == null)
			{
				continue;
			}
			var button = (MissionButton)Instantiate(_missionButton);
			button.transform.parent = _missionButton.transform.parent;
			button.transform.localPosition = _missionButton.transform.localPosition + new Vector3(i * _missionSpacing, 0, 0);
			button.name = "Mission" + region.Number + "_" + mission.Number;
			button.gameObject.SetActive(true);
			button.Setup(mission, locked);
			button.EventSelected += MissionSelected;
			locked = locked || !mission.IsCompleted;
		}
		_starsLabel.text = stars + "/" + (region.Levels.Count * 3);

		_freeflightButton.gameObject.SetActive(region.FreeFlightMission != null);
		_freeflightButton.name = "FreeFlight" + region.Number;
		_freeflightButton.Setup(region.FreeFlight.StarsNeeded);
		_freeflightButton.EventSelected = FreeFlightSelected;
	}

	/// The region has just been unlocked: its lock opens with an animation.
	public void ShowUnlockFeedback()
	{
		_lockedGroup.SetActive(false);
		_unlockFeedback.SetActive(true);
		foreach (UITweener tween in _unlockFeedback.GetComponentsInChildren<UITweener>())
		{
			tween.ResetToBeginning();
			tween.PlayForward();
		}
	}

	void MissionSelected(MissionData mission)
	{
		App.User.Regions.Selected = _region;
		App.User.Regions.SelectedLevel = mission;
		GetComponentInParent<ScreenController>().GetScreen<MissionBriefingController>().Show();
	}

	// The button's own mission is the template's: the region's free flight is the one flown.
	void FreeFlightSelected(MissionData mission)
	{
		if (EventFreeFlightSelected != null)
		{
			EventFreeFlightSelected(_region.FreeFlightMission ?? mission);
		}
	}
}

/// One mission's button in a region's page: number, name, stars won and lock.
public class MissionButton : MonoBehaviour
{
	[SerializeField] private UILabel _number;
	[SerializeField] private UILabel _name;
	[SerializeField] private UISprite _star1;
	[SerializeField] private UISprite _star2;
	[SerializeField] private UISprite _star3;
	[SerializeField] private GameObject _lockedGroup;

	MissionData _mission;

	public event Action<MissionData> EventSelected;

	public void Setup(MissionData mission, bool locked)
	{
		_mission = mission;
		_number.text = mission.Number.ToString();
		_name.text = mission.Name;
		_star1.gameObject.SetActive(mission.Star1IsCompleted);
		_star2.gameObject.SetActive(mission.Star2IsCompleted);
		_star3.gameObject.SetActive(mission.Star3IsCompleted);
		_lockedGroup.SetActive(locked);
	}

	public void OnClick()
	{
		if (!_lockedGroup.activeSelf && EventSelected != null)
		{
			EventSelected(_mission);
		}
	}
}
