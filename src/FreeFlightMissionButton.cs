/*
 * One entry in the free-flight mission list. SetUp fills the labels, distance markers, icon and
 * timer from one objective in the shared list. Accept raises EventAcceptedMission when the current
 * airplane can take the objective. Otherwise it opens a popup whose confirm button saves the list
 * and goes to airplane selection.
 */
using System;
using UnityEngine;

public class FreeFlightMissionButton : MonoBehaviour {
	[SerializeField]
	private UITexture _missionIcon;
	
	[SerializeField]
	private UILabel _descriptionLabel;
	
	[SerializeField]
	private UILabel _rewardLabel;

	[SerializeField]
	private GameObject[] _distanceRangesObjects;
	
	[SerializeField]
	private float[] _distanceRangesValues;

	[SerializeField]
	private UILabel _timeLabel;

	[SerializeField]
	private GameObject _timeObject;

	/// <summary>
	/// The whole list is kept so SwitchAirplane can save every offered objective, not just this
	/// one.
	/// </summary>
	private System.Collections.Generic.List<FreeFlightObjective> _objectives;
	private FreeFlightObjective _objective;

	public Action<FreeFlightObjective> EventAcceptedMission;

	public void SetUp ( System.Collections.Generic.List<FreeFlightObjective> objectives, int index ) {
		_objectives = objectives;
		_objective = objectives [index];
		_descriptionLabel.text = _objective.GetDescription ();
		_rewardLabel.text = string.Format("{0:N0}" ,_objective.GetReward());
		var travelDistance = _objective.GetTravelDistance();
		for(int i=0; i<_distanceRangesObjects.Length; i++){
			// Marker i shows when the distance exceeds threshold i: with thresholds 1000 and 5000
			// and a distance of 3000, only the first is on. The value array must be at least as
			// long as the object array.
			if (travelDistance > _distanceRangesValues[i])
				_distanceRangesObjects[i].SetActive(true);
			else{
				_distanceRangesObjects[i].SetActive(false);
			}
		}
		_missionIcon.mainTexture = _objective.Icon;

		float time = _objective.ObjectiveTime;
		if (time > 0) {
			TimeSpan t = TimeSpan.FromSeconds( time );
			// Only the minutes and seconds parts are shown, so 125 s gives 02:05.
			_timeLabel.text = string.Format("{0:d2}:{1:d2}", t.Minutes, t.Seconds);		
		} else {
			_timeObject.SetActive( false );
		}
	}

	public void Accept () {
		if (_objective.IsAirplaneAble ()) {
			if (EventAcceptedMission != null)
				EventAcceptedMission (_objective);
		} else {
			var popupScreen = FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();
			popupScreen.Show();
			popupScreen.Setup( Localization.Get("PopupTitleAlert"), Localization.Get("FreeFlightMoreSeatsAirplane"), InfoPopupScreen.PopupButtonNo, InfoPopupScreen.PopupButtonYes );
			// Each handler removes both subscriptions, so repeated Accept calls do not stack
			// handlers on the shared popup.
			popupScreen.EventButtonPressed += SwitchAirplane;
			popupScreen.EventCancelPressed += CancelPopup;
		}
	}

	private void SwitchAirplane () {
		var popupScreen = FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();
		popupScreen.EventButtonPressed -= SwitchAirplane;
		popupScreen.EventCancelPressed -= CancelPopup;

		// The whole list is cast as passenger objectives when its first entry is one; other lists
		// are not saved here.
		if (_objectives [0] is PassengersObjective) {
			var savedObjectives = new System.Collections.Generic.List<PassengersObjectiveSave>();
			foreach( FreeFlightObjective objective in _objectives ){
				var save = new PassengersObjectiveSave();
				save.CreateP(((PassengersObjective)objective)._from.SpotName,((PassengersObjective)objective)._to.SpotName,((PassengersObjective)objective).ProgressTotal);
				savedObjectives.Add(save);
			}
			App.SavedObjectives = savedObjectives;
		}

		App.GotoAirplaneSelect ();
	}

	private void CancelPopup () {
		var popupScreen = FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();
		popupScreen.EventButtonPressed -= SwitchAirplane;
		popupScreen.EventCancelPressed -= CancelPopup;	
	}

}
