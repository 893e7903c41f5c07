/*
 * Orbits the hangar camera around a target from touch drags, and slowly turns it on its own after
 * five idle seconds. Drag X changes yaw and drag Y changes pitch. The shared Orbitable code eases
 * the camera toward these angles.
 */
using UnityEngine;

public class HangarCamera : Orbitable
{
	[SerializeField]
	TouchController _touchController;

	[SerializeField]
	Transform _cameraTarget;
	
	float _camRotationX;
	float _camRotationY;
	
	float _idleTimer;
	
	void Start()
	{
		_idleTimer = 0;
		SetTarget(_cameraTarget);
		
		_touchController.EventTouchMoved += ToucheMoved;
		
		Vector2 p = InitialRotation;
		_camRotationX = p.x;
		_camRotationY = p.y;

		// adjust 
		_camRotationX = 166;
		_camRotationY = 8.6f;

		// Pitch is passed by reference, so it comes back clamped to the limits and drags past them
		// don't accumulate.
		SetRotation(ref _camRotationX, ref _camRotationY);
	}
	
	void ToucheMoved(Vector2 delta)
	{
		_camRotationX += delta.x * 2;			// enhance speed
		_camRotationY -= delta.y;
		SetRotation(ref _camRotationX, ref _camRotationY);
		
		_idleTimer = 0;
	}
	
	void Update()
	{
		_idleTimer += Time.deltaTime;
		
		if (_idleTimer > 5)
		{
			// Adds one degree of yaw per idle second.
			_camRotationX += Time.deltaTime;
			SetRotation(ref _camRotationX, ref _camRotationY);
		}
	}
}
