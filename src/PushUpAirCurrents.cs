/*
 * Collects every PushUpAirTrigger under this object once at Start, then lets callers reposition
 * all of them randomly or disable them all.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class PushUpAirCurrents : MonoBehaviour {

    private List<PushUpAirTrigger> _currents;


    public Action EventBalloonAquired;


	// Use this for initialization
	void Start () {
        // By default GetComponentsInChildren skips inactive children, so triggers inactive at
        // Start are never in the list.
        _currents = new List<PushUpAirTrigger>(this.GetComponentsInChildren<PushUpAirTrigger>());
	}


    public void PlaceCurrentsRandom() {
        for (int i = 0; i < _currents.Count; i++) {
            _currents[i].PlaceRandom();
        }
    }


    public void DeactivateAllCurrents() {
        for (int i = 0; i < _currents.Count; i++){
            _currents[i].gameObject.SetActive(false);
        }
    }

}
