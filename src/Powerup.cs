/*
 * Base for timed plane effects. Activate shows the GameObject and turns on emission of every child
 * particle system. Stop turns emission off, waits for the particles to fade, hides the object and
 * then sets the final state. The plane forwards toggles, state changes, pause and resume to these
 * methods.
 */
using UnityEngine;
using System.Collections;

public class Powerup : MonoBehaviour {

	public enum State { ACTIVE , STOPPING, INACTIVE}
	
	protected State _state = State.INACTIVE;
	
	public virtual void Reset(){
		_state = State.INACTIVE;
		gameObject.SetActive(false);
	}

	public void OnPause()
	{
		if (_state == State.ACTIVE)
		{
			// Stopping with ACTIVE as the final state lets OnResume see ACTIVE and start the
			// effect again.
			StartCoroutine(Stop(0f, 0.5f, State.ACTIVE));
		}
	}

	public void OnResume()
	{
		if (_state == State.ACTIVE)
		{
			// The pause's fade would otherwise hide the effect once it ends.
			StopAllCoroutines();
			Activate();
		}
	}

	public virtual void Toggle(Airplane.State currentAirplaneState){
        if ((_state == State.INACTIVE) && (currentAirplaneState == Airplane.State.Flying)){
			Activate();
		}
	}
	
	public void OnAirplaneStateChange(Airplane.State previous, Airplane.State current){
		if(_state == State.ACTIVE && current != Airplane.State.Flying ){
			StartCoroutine(Stop(0f, 0.5f, State.INACTIVE));
		}

        // Reset deactivates the object, which also halts the Stop coroutine started just above.
        if (current == Airplane.State.Crashed)
        {
            Reset();
        }
	}
	
	public virtual string Name {
		get {
			return string.Empty;
		}
	}
	
	protected virtual void Activate(){
		_state = State.ACTIVE;
		gameObject.SetActive(true);
		
		ParticleSystem[] particleSystems = gameObject.GetComponentsInChildren<ParticleSystem>();
		foreach( ParticleSystem ps in particleSystems){
			ps.enableEmission = true;	
		}
	}
	
	
	protected IEnumerator Stop(float waitTime, float particleFadeTime, State finalState){
		
		// A zero wait skips the yield, so emission stops at once instead of one frame later.
		if(waitTime > 0.0f){
			yield return new WaitForSeconds(waitTime);
		}
		
		ParticleSystem[] particleSystems = gameObject.GetComponentsInChildren<ParticleSystem>();
		foreach(ParticleSystem ps in particleSystems){
			ps.enableEmission = false;	
		}		
		
		yield return new WaitForSeconds(particleFadeTime);	
		gameObject.SetActive(false);
		// The state changes only after the fade, so during the fade it keeps its earlier value.
		_state = finalState;
	}
	
}
