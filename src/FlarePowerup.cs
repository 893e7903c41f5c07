/*
 * Flare effect that emits for four seconds, then fades over half a second and turns off.
 */
using UnityEngine;

public class FlarePowerup : Powerup {

    override protected void Activate() {
        base.Activate();
        StartCoroutine(Stop(4.0f, 0.5f, State.INACTIVE));
    }
    
    public override string Name {
        get {
            return "Flare Powerup";
        }
    }
}
