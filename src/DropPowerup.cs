/*
 * Powerup that opens a drop gate, spawns one randomly chosen prop at an anchor, then closes the
 * gate and hides itself, finishing about 3.5 seconds after activation.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class DropPowerup: Powerup{

	[SerializeField] private AnimationToggle _dropGateToggle;
	[SerializeField] private Transform _dropAnchor;
	[SerializeField] private Rigidbody _airplaneRigidBody;
	[SerializeField] private List<DropObject> _dropObjects;
	
	/// <summary>
	/// This skips base.Activate, so child particle emission is not switched on here.
	/// </summary>
	override protected void Activate(){
		
		_state = State.ACTIVE;
		gameObject.SetActive(true);
		
		StartCoroutine(DropAction());
	}
	
	public override string  Name {
		get {
			return "Drop Powerup";
		}
	}
	
	private IEnumerator DropAction(){
		if(_dropGateToggle != null){
			_dropGateToggle.PlayForward();
		}
		

		// Half a second lets the gate open before the drop; 2.5 seconds later it closes, and after
		// another 0.5 the powerup hides.
		yield return new WaitForSeconds(0.5f);
		DropObject();
		yield return new WaitForSeconds(2.5f);

		if(_dropGateToggle != null){
			_dropGateToggle.PlayBackward();
		}
		
		yield return new WaitForSeconds(0.5f);
		gameObject.SetActive(false);
		_state = State.INACTIVE;
	}
	
	private void DropObject(){
		
		DropObject randomDropObject = getRandomDropObject();
		
		if(randomDropObject == null){
			return;	
		}
		
		// The prop appears at the anchor's position but keeps its prefab's own rotation.
		GameObject propInstance = Instantiate(
			randomDropObject.gameObject,
			_dropAnchor.position,
			randomDropObject.transform.rotation
		) as GameObject;
		
		if(randomDropObject.KeepAttached){
			// Parented props follow the plane instead of falling free.
			propInstance.transform.parent = _dropAnchor;	
		}
		
		if(randomDropObject.KeepVelocity){
			// Copying the plane's velocity keeps a released prop from stopping dead in the air.
			propInstance.rigidbody.velocity = _airplaneRigidBody.velocity;	
		}
	}
	
	private DropObject getRandomDropObject(){
		if(_dropObjects == null || _dropObjects.Count == 0){
			return null;	
		}
		
		// The integer Random.Range excludes its upper bound, so the index is always valid.
		return _dropObjects[UnityEngine.Random.Range(0, _dropObjects.Count)]; 
	}
	
	
}
