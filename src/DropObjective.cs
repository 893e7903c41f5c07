/*
 * A free-flight objective to drop an object inside one mission area. Start activates the area and
 * listens for its enter and exit events. While an airplane is inside, that airplane's drop event
 * is wired to ObjectDropped, which completes the objective. Stop deactivates the area and removes
 * the listeners. Reward and travel distance come from the distance between the current mission
 * spot and the area.
 */
using System.Collections.Generic;
using UnityEngine;

public class DropObjective : FreeFlightObjective {
	private MissionArea _currentArea;
	private DropObject _dropObject;
	private DropMissionObjective.DropZone _dropZone;

	/// <summary>
	/// Indices into the creator's area and drop-object lists, kept so the objective can be saved
	/// and rebuilt later.
	/// </summary>
	public int _areanumber;
	public int _dropnumber;
	private float _tolerance = 0.2f;

	public DropObjective(MissionSpot currentSpot, Texture2D icon, MissionArea area, DropObject dropObject,int areanumber,int dropnumber) : base(currentSpot, icon) {
		_currentArea = area;
		_dropObject = dropObject;
		_areanumber = areanumber;
		_dropnumber = dropnumber;
	}
	
	public override void Start (){
		base.Start ();
		_currentArea.Activate();
		_currentArea.EnterAreaEvent += EnterArea;
		_currentArea.ExitAreaEvent += ExitArea;
		var areaCollider = _currentArea.GetComponent<CapsuleCollider>();
		// Zone values are 20% of the capsule radius, the full radius, and the capsule centre
		// shifted by the area's x and z position; a radius of 50 gives 10 and 50.
		_dropZone = new DropMissionObjective.DropZone ( areaCollider.radius*_tolerance, areaCollider.radius, new Vector2(areaCollider.center.x+areaCollider.transform.position.x, areaCollider.center.z+areaCollider.transform.position.z) );
	}
	
	public override void Stop (){
		base.Stop ();
		_currentArea.Deactivate();
		_currentArea.EnterAreaEvent -= EnterArea;
		_currentArea.ExitAreaEvent -= ExitArea;
	}

	private void EnterArea( MissionArea area, GameObject go ){
		var airplane = NGUITools.FindInParents<Airplane>(go);
		// Subscribed only while the airplane is inside the area and removed again in ExitArea, so
		// only drops made inside count.
		airplane.EventObjectDropped += ObjectDropped;
		airplane.EnterDropZone(_dropObject, _dropZone);
	}

	public void ObjectDropped ( DropObject dropObject ) {
		NotifyCompleted ();
	}

	
	private void ExitArea( MissionArea area, GameObject go ){
		var airplane = NGUITools.FindInParents<Airplane>(go);
		airplane.EventObjectDropped -= ObjectDropped;
		airplane.ExitDropZone();
	}
	
	public override string GetDescription () {
		return _currentArea.SituationDescription;
	}

	public override List<RadioMsg> RadioMessages () {
		var msgs = new List<RadioMsg>();
		var msg1 = ScriptableObject.CreateInstance<RadioMsg>();
		msg1.Init("FreeFlightDropRadioMessage1_1", 5, false, false, false, false);
		msgs.Add(msg1);
		var msg2 = ScriptableObject.CreateInstance<RadioMsg>();
		msg2.Init("FreeFlightDropRadioMessage1_2", 5, false, true, false, false);
		msgs.Add(msg2);
		var msg3 = ScriptableObject.CreateInstance<RadioMsg>();
		// Reuses the second message's key with different numeric and flag arguments.
		msg3.Init("FreeFlightDropRadioMessage1_2", 60, false, true, true, false);
		msgs.Add(msg3);
		
		return msgs;
	}

	public MissionArea GetArea () {
		return _currentArea;
	}
	
	public override int GetReward () {
		// A distance of 2000 with multiplier 1.5 gives 2000×0.1×1.5 = 300, truncated to an int.
		return (int) ((GetTravelDistance()*0.1f) * App.User.Regions.Selected.FreeFlight.MissionsRewardMultiplier);
	}
	
	public override float GetTravelDistance () {
		return (Vector3.Distance(_currentMissionSpot.transform.position, _currentArea.transform.position ));
	}
	
	public override Vector3 MapPosition () {
		return _currentArea.transform.position; 
	}

}
