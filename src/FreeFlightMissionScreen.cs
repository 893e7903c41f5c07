/*
 * Mission-selection panel. Start shows the selected airplane's picture and stats. SetUpList
 * creates one FreeFlightMissionButton per objective, stacked under a scroll view, and passes their
 * accepted missions on through EventMissionSelected. Two tweens slide and fade the panel open and
 * closed. Hide destroys the list items, and HangarButton saves the offered objectives before going
 * to airplane selection.
 */
using System;
using UnityEngine;

public class FreeFlightMissionScreen : UIScreen {
	[SerializeField]
	private GameObject _listItem;
	
	[SerializeField]
	private UIScrollView _listAnchor;

	[SerializeField]
	private UISprite _triangleSprite;

	private System.Collections.Generic.List<FreeFlightObjective> _objectivesList;
	[SerializeField]
	private TweenPosition _tweener;
	[SerializeField]
	private TweenAlpha _bgTweener;
	[SerializeField]
	private UITexture _planePicture;
	[SerializeField]
	private UIProgressBar _maxSpeedBar;
	[SerializeField]
	private UIProgressBar _handlingBar;
	[SerializeField]
	private UIProgressBar _weightBar;
	[SerializeField]
	private UILabel _planeName;
	[SerializeField]
	private UILabel _seatsLabel;

	
	private bool _showing;

	public Action<FreeFlightObjective> EventMissionSelected;

	void Start () {
		AirplaneData airplane = App.User.SelectedAirplane;

		_planePicture.mainTexture = airplane.Thumbnail2D;

		// The three bars read their values from the HangarAirplane component on the airplane's
		// hangar prefab.
		_maxSpeedBar.value = airplane.AirplaneHangar.GetComponent<HangarAirplane>().MaxSpeed;
		_handlingBar.value = airplane.AirplaneHangar.GetComponent<HangarAirplane>().Handling;
		_weightBar.value = airplane.AirplaneHangar.GetComponent<HangarAirplane>().Weight;
		
		_planeName.text = airplane.Name;
		_seatsLabel.text = airplane.PassengersCapacity.ToString();

	}
	private GameObject InstantiateListItem ( ref float pos, GameObject item, Transform parent ) {
		var listItem = Instantiate(item) as GameObject;
		listItem.SetActive(true);
		listItem.transform.parent = parent;
		listItem.transform.localPosition = Vector3.zero;
		listItem.transform.localScale = Vector3.one;
		// Height is read after the scale is reset to one, and the item then moves down by the
		// running offset: items 120 high land at 0, -120 and -240.
		float height = listItem.collider2D.bounds.size.y*listItem.transform.localScale.y;
		listItem.transform.Translate(new Vector3(0, -pos, 0));
		pos += height;
		return listItem;
	}

	public void SetUpList( System.Collections.Generic.List<FreeFlightObjective> objectives ) {

		// The previous list is cleared and replaced; its buttons are destroyed in Hide, not here.
		if (_objectivesList != null )
			_objectivesList.Clear();
		_objectivesList = objectives;
		
		float pos = 0;
		
		BuildVerticalList(ref pos);
		// Resetting after building makes the scroll view start at the first entry.
		_listAnchor.ResetPosition();	
	}

	void BuildVerticalList(ref float pos)
	{
		GameObject listItem;
		for (int i = 0; i < _objectivesList.Count; i++)
		{
			listItem = InstantiateListItem(ref pos, _listItem, _listAnchor.transform);
			var fmButton = listItem.GetComponent<FreeFlightMissionButton>();
			fmButton.SetUp(_objectivesList, i);
			fmButton.EventAcceptedMission += MissionSelected;
		}
	}

	private void MissionSelected( FreeFlightObjective objective ) {
		if (EventMissionSelected != null )
			EventMissionSelected (objective);
	}

	private void TabClicked () {
		if (_showing) {
			CloseWindow();
		} else {
			OpenWindow();
		}
	}

	private void ToggleTriangle ( bool toDown ) {
		if (toDown) {
			_triangleSprite.transform.localEulerAngles = new Vector3(0, 0, 90);
		} else {
			_triangleSprite.transform.localEulerAngles = new Vector3(0, 0, -90);
		}
	}

	private void OpenWindow () {
		_showing = true;
		_tweener.PlayForward();
		_bgTweener.PlayForward();
		ToggleTriangle(false);
	}

	private void CloseWindow () {
		// Delays are zeroed so closing starts at once, even after a delayed ShowWindow.
		_tweener.delay = 0;
		_bgTweener.delay = 0;
		_showing = false;
		_tweener.PlayReverse();
		_bgTweener.PlayReverse();
		ToggleTriangle(true);
	}

	public void HideWindow () {
		if (!_showing) {
			Hide ();
		} else {
			CloseWindow();
			// When the panel is open, Hide waits until the close tween finishes.
			EventDelegate.Add( _tweener.onFinished, Hide );
		}
	}

	public void ShowWindow ( bool isDelayed = true ) {
		// Removes any Hide left by an earlier HideWindow; otherwise the opening tween would hide
		// the panel when it finished.
		EventDelegate.Remove( _tweener.onFinished, Hide);
		if (isDelayed) {
			// The delay stays set until CloseWindow zeroes it.
			_tweener.delay = 0.5f;
			_bgTweener.delay = 0.5f;
		}
		Show();
		OpenWindow();
	}

	public override void Hide() {
		foreach (Transform child in _listAnchor.transform) {
			Destroy(child.gameObject);
		}
		
		base.Hide ();
	}

	public void HangarButton() {
		// Passenger entries save spot names and total progress, rescue entries save the area
		// number and spot, and drop entries save area and drop indices plus the spot; any other
		// kind is skipped.
		var savedObjectives = new System.Collections.Generic.List<PassengersObjectiveSave>();
		foreach (FreeFlightObjective objective in _objectivesList) {
			if( objective is PassengersObjective){
				var save = new PassengersObjectiveSave();
				save.CreateP(((PassengersObjective)objective)._from.SpotName,((PassengersObjective)objective)._to.SpotName,((PassengersObjective)objective).ProgressTotal);
				savedObjectives.Add(save);
			}else
			if( objective is RescueObjective){
				var save = new PassengersObjectiveSave();
				save.CreateR(((RescueObjective)objective)._areanumber,((RescueObjective)objective).MissionSpot.SpotName);
				savedObjectives.Add(save);
			}else
			if( objective is DropObjective ){
				var save = new PassengersObjectiveSave();
				save.CreateD(((DropObjective)objective)._areanumber,((DropObjective)objective)._dropnumber, objective.MissionSpot.SpotName);
				savedObjectives.Add(save);
			}
		}
		App.SavedObjectives = savedObjectives;

		App.GotoAirplaneSelect ();
	}
}
