using System;
using UnityEngine;

/// A rising air current (a trigger column) that lifts a glider flying through it.
public class PushUpAirTrigger : MonoBehaviour
{
	private const string AirplaneColliderTag = "AirplaneBody";

	/// Upward acceleration (m/s²) inside the current.
	[SerializeField] private float _lift = 12f;
	/// PlaceRandom moves the current up to this far (m) from where it was built.
	[SerializeField] private float _placeRange = 3000f;

	private Vector3 _home;

	public event Action EventEnterAirCurrent;
	public event Action EventExitAirCurrent;

	void Awake()
	{
		_home = transform.position;
	}

	/// Moves the current to a random spot on the ground or water near its home.
	public void PlaceRandom()
	{
		Vector3 top = _home + new Vector3(UnityEngine.Random.Range(-_placeRange, _placeRange), 10000f, UnityEngine.Random.Range(-_placeRange, _placeRange));
		RaycastHit hit;
		if (Physics.Raycast(top, Vector3.down, out hit, Mathf.Infinity, LayerMask.GetMask("Terrain", "Water")))
		{
			transform.position = hit.point;
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.tag == AirplaneColliderTag && EventEnterAirCurrent != null)
		{
			EventEnterAirCurrent();
		}
	}

	void OnTriggerStay(Collider other)
	{
		Rigidbody body = other.attachedRigidbody;
		if (other.tag == AirplaneColliderTag && body != null && !body.isKinematic)
		{
			body.AddForce(Vector3.up * _lift, ForceMode.Acceleration);
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other.tag == AirplaneColliderTag && EventExitAirCurrent != null)
		{
			EventExitAirCurrent();
		}
	}
}
