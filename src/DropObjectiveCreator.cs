/*
 * Builds DropObjective instances, either from a random area and drop object or from saved list
 * indices.
 */
using UnityEngine;
using System.Collections.Generic;

public class DropObjectiveCreator : MonoBehaviour {
	
	[SerializeField]
	private Texture2D _icon;
	
	[SerializeField]
	private List<DropObject> _dropObjects;

	[SerializeField]
	private List<MissionArea> _areas;
	
	public DropObjective Create( MissionSpot currentSpot, MissionArea a1, MissionArea a2 ){
		var areaIndex = Random.Range (0, _areas.Count);
		var area = _areas [areaIndex];
		// Redraws until the area differs from both a1 and a2.
		while (area == a1 || area == a2) {
			areaIndex = Random.Range (0, _areas.Count);
			area = _areas [areaIndex];
		}
		var dropObjectIndex = Random.Range (0, _dropObjects.Count);
		var dropObject = _dropObjects [dropObjectIndex];
		return new DropObjective(currentSpot, _icon, area, dropObject, areaIndex, dropObjectIndex);
	}

	/// <summary>
	/// The indices must be valid for the serialized lists; they are the _areanumber and _dropnumber
	/// that a DropObjective records.
	/// </summary>
	public DropObjective Create(MissionSpot currentSpot,int arean, int dropn) {
		var area = _areas[arean];
		var dropObject = _dropObjects[dropn];
		return new DropObjective(currentSpot, _icon, area, dropObject, arean, dropn);
	}
}
