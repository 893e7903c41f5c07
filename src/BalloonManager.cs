/*
 * Gives each child Balloon its list index as Id. On every collection it adds one to the user's
 * balloon total, saves the game and raises EventBalloonAquired.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BalloonManager : MonoBehaviour {
	private List<Balloon> _balloons;

	public Action EventBalloonAquired;

	private void Start () {
		_balloons = new List<Balloon>( GetComponentsInChildren<Balloon>());
		for(int i=0; i<_balloons.Count; i++){
			_balloons[i].Id = i;
			_balloons[i].EventAquired += AquiredLoon;
		}
	}

	private void AquiredLoon( int id ){
		App.User.TotalLoons++;
		App.SaveGame();
		if (EventBalloonAquired != null)
			EventBalloonAquired();
	}

	public void RestartCollectedLoons(){
		for( int i=0; i<_balloons.Count; i++){
			// Collected balloons are the ones that deactivated themselves at the end of their
			// flight.
			if (!_balloons[i].gameObject.activeSelf)
				_balloons[i].RestartLoon();
		}
	}

	public void PlaceLoonsRandom(){
		for( int i=0; i<_balloons.Count; i++){
			_balloons[i].PlaceRandom();
		}	
	}

}
