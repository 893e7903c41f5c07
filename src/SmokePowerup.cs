/*
 * Smoke effect that stays on until toggled again; a second toggle fades it out.
 */
using UnityEngine;

public class SmokePowerup : Powerup {

		public override void Toggle(Airplane.State currentAirplaneState){
				if ((_state == State.INACTIVE) && (currentAirplaneState == Airplane.State.Flying)){
						Activate ();
				} else if(_state == State.ACTIVE){	
						
						if(!this.gameObject.activeInHierarchy){
								Debug.Log("attempt to stop while inactive");
						}
						
						// While STOPPING, neither branch matches, so further toggles are ignored
						// until the fade ends.
						_state = State.STOPPING;
						StartCoroutine(Stop(0f, 0.5f, State.INACTIVE));
				}
		}


	
		public override string Name {
				get {
						return "Smoke Powerup";
				}
		}


}
