using System;
using UnityEngine;

/// A pose and motion of an airplane, for Airplane.RestoreSnapshot.
[Serializable]
public class AirplaneSnapshot
{
	public Vector3 Position;
	public Quaternion Rotation;
	public Vector3 Velocity;
	public float Throttle;
	public Airplane.State State;

	public AirplaneSnapshot(Vector3 position, Quaternion rotation, Vector3 velocity, float throttle, Airplane.State state)
	{
		Position = position;
		Rotation = rotation;
		Velocity = velocity;
		Throttle = throttle;
		State = state;
	}
}

/// Where and how a level's airplane starts in the air (gliders, airborne missions): this object's pose,
/// a speed along its forward and a throttle.
public class AirplaneStart : MonoBehaviour
{
	/// m/s along the start's forward.
	[SerializeField] private float _speed = 40f;
	[SerializeField] private float _throttle = 1f;
	[SerializeField] private Airplane.State _state = Airplane.State.Flying;

	public AirplaneSnapshot AirplaneSnapshot
	{
		get { return new AirplaneSnapshot(transform.position, transform.rotation, transform.forward * _speed, _throttle, _state); }
	}
}
