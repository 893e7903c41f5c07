/*
 * Water effect that runs four seconds, then fades its particles over 1.5 seconds.
 */
using UnityEngine;

public class WaterPowerup : Powerup {

	override protected void Activate(){
		base.Activate();
		StartCoroutine(Stop(4.0f, 1.5f, State.INACTIVE));
	}
	
	public override string  Name {
		get {
			return "Water Powerup";
		}
	}
}
