using UnityEngine;

/// Shown over mission select for the selected mission: its summary; Play waits until the airplanes the
/// mission needs are downloaded, then goes to airplane select.
public class MissionBriefingController : UIScreen
{
	[SerializeField] private MissionSummaryPanel _summaryPanel;
	[SerializeField] private MissionDownloadStatus _downloadStatus;
	[SerializeField] private VideoPlayer _videoPlayer;

	TopBarController _topbar;
	MissionData _mission;

	void Awake()
	{
		_topbar = FindObjectOfType<TopBarController>();
		_downloadStatus.EventMissionIsReady += MissionIsReady;
	}

	public override void Show()
	{
		base.Show();
		_videoPlayer.gameObject.SetActive(false);
		_videoPlayer.Show();
		_mission = App.User.Regions.SelectedLevel as MissionData;
		_summaryPanel.SetInfo(_mission);
	}

	void OnEnable()
	{
		_topbar.RegisterBack(Close);
	}

	void OnDisable()
	{
		if (_topbar != null)
		{
			_topbar.UnregisterBack(Close);
		}
	}

	public void Play()
	{
		_downloadStatus.SelectedMission = _mission;
	}

	public void Close()
	{
		_downloadStatus.SelectedMission = null;
		Hide();
	}

	void MissionIsReady(MissionData mission)
	{
		App.GotoAirplaneSelect();
	}
}
