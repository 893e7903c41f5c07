/*
 * A collectible balloon that sits at a random height above terrain or water. On its first contact
 * with a collider tagged "AirplaneBody" it reports its Id, flies toward that collider while
 * shrinking, and then deactivates itself. RestartLoon resets its flags and scale and moves it to a
 * new random spot.
 */
using System;
using UnityEngine;

public class Balloon : MonoBehaviour {
	[SerializeField]
	private Material[] _materials;

	private Transform _targetTransform;
	private Vector3 _startPosition;
	private bool _movetoTarget;
	private float _moveFactor;
	private float _startScale;

	private int id;

	public Action<int> EventAquired;

	private readonly string AirplanecolliderTag = "AirplaneBody";

	private bool _active;

	private int _layerMask;

	public int Id {
		get {
			return id;
		}
		set {
			id = value;
		}
	}

	void OnTriggerEnter (Collider collider) {

		if ( !_active || collider.tag != AirplanecolliderTag  )
			return;

		// Cleared before the event fires, so later trigger contacts are ignored until RestartLoon.
		_active = false;
		MoveToTarget( collider.transform );
		if (EventAquired != null )
			EventAquired(Id);

	}

	void Awake () {
		renderer.material = _materials[UnityEngine.Random.Range(0, _materials.Length)];
		_layerMask = LayerMask.GetMask (new string[]{"Terrain", "Water"});
	}

	void Start () {
		_active = true;
		_startScale = transform.localScale.x;
		_movetoTarget = false;
	}

	public void PlaceRandom () {
		// Integer Range excludes its max, so x and z fall in -15000..14999; the ray starts at
		// height 10000 and hits only the Terrain and Water layers, and on a miss the position
		// stays unchanged.
		int x = UnityEngine.Random.Range(-15000, 15000);
		int z = UnityEngine.Random.Range(-15000, 15000);
		RaycastHit hit = new RaycastHit();
		Ray pointerRay = new Ray( new Vector3(x, 10000, z), -Vector3.up);
		if (Physics.Raycast ( pointerRay, out hit, float.PositiveInfinity, _layerMask )) {
			
			Vector3 point = hit.point;
			point.y += UnityEngine.Random.Range(80f, 800f);
			transform.position = point;
		}
	}
	
	private void MoveToTarget (Transform targetTransform) {
		if ( !_movetoTarget ) {
			_targetTransform = targetTransform;
			_startPosition = transform.position;
			_moveFactor = 0;
			_movetoTarget = true;
		}
		
	}
	
	void Update () {
		if (_movetoTarget) {
			// Scale uses the factor from the previous frame and shrinks linearly, with a floor of
			// 10%: a start scale of 2 gives 1 at factor 0.5, and factor 0.95 would give 0.1, which
			// is clamped to 0.2.
			float finalScale = Mathf.Clamp(_startScale * (1 - _moveFactor), _startScale*0.1f, _startScale);
			// The factor grows by 4×DeltaTime, so the flight lasts about a quarter second and ends
			// 4 units ahead of the target along its forward axis.
			transform.position = Vector3.Slerp( _startPosition, _targetTransform.position + _targetTransform.forward*4, _moveFactor += GameTime.DeltaTime * 4 );
			transform.localScale = new Vector3(finalScale, finalScale, finalScale);
			if (_moveFactor >= 1) {
				_movetoTarget = false;
				gameObject.SetActive (false);
			}
		}

	}

	public void RestartLoon(){
		_active = true;
		transform.localScale = new Vector3(_startScale, _startScale, _startScale);
		_movetoTarget = false;
		_moveFactor = 0;
		PlaceRandom ();
	}
}
