/*
 * While attached, points this object's z axis from a point 3 units below it toward Target and
 * stretches it to that distance; when detached, the z scale collapses to zero. Nothing changes
 * while Target is null.
 */
using UnityEngine;

public class FuelCable : MonoBehaviour {
	[SerializeField]
	private float _scale;
	
	private Transform _target;
	private bool _attach;
	
	public Transform Target {
		get {
			return _target;
		}
		
		set {
			_target = value;
		}
	}
	
	public bool Attach {
		get {
			return _attach;
		}
		
		set {
			_attach = value;
		}
	}

	// Update is called once per frame
	void Update () {
		if ( Target == null )
			return;
		
		if ( !_attach )
		{
			transform.localScale = new Vector3(_scale, _scale, 0.0f);
			return;
		}

		
		// puntero a al base del avion destino
		var toTarget = _target.position - (transform.position - Vector3.up*3.0f);
		
		transform.rotation = Quaternion.LookRotation(toTarget);
		// The z scale equals the distance, so a target 12 units away gives a z scale of 12.
		transform.localScale = new Vector3(_scale, _scale, toTarget.magnitude);
	}
}
