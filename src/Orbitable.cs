/*
 * A base orbit camera that holds a target and places its own transform at a distance along a
 * rotation around it. Each LateUpdate eases the current angles toward the target angles. Awake
 * copies the inspector distance bounds to runtime ones, SetTarget snaps the view to the initial
 * rotation, and SetRotation(ref x, ref y) sets new target angles. With zoom on, distance follows
 * pitch between the bounds.
 */
using UnityEngine;

abstract public class Orbitable : MonoBehaviour
{

	[SerializeField]
	float		_distanceMin = 1;
	[SerializeField]
	float		_distanceMax = 5;
	
	[SerializeField]
	float 		_yMinLimit = 10;
	[SerializeField]
	float 		_yMaxLimit = 45;
	
	
	[SerializeField]
	float		_speed = 4;
	
	[SerializeField]
	bool		_zoom = true;
	
	Transform 	_target;
	
	float 		_distance;
	float 		_targetRotationX, _targetRotationY;
	float 		_currentRotationX, _currentRotationY;
	
	Vector3 	_rotationOffset;
	float		_currentDistanceMin;
	float 		_currentDistanceMax;
	
	public float DistanceMin
	{
		get 
		{
			return _currentDistanceMin;
		}
		
		set
		{
			_currentDistanceMin = value;
		}
	}
	
	public float DistanceMax
	{
		get 
		{
			return _currentDistanceMax;
		}
		
		set
		{
			_currentDistanceMax = value;
		}
	}
	
	public Vector2 InitialRotation 
	{ 
		get 
		{
			// Zero yaw at the lowest allowed pitch.
			return new Vector2 (0, _yMinLimit);
		} 
	}
	
	// Use this for initialization
	virtual public void Awake ()
	{
		DistanceMin = _distanceMin;
		DistanceMax = _distanceMax;
	}
	
	public void SetTarget(Transform target)
	{
		SetTarget (target, Vector3.zero);
	}

	public void SetTarget(Transform target, Vector3 offset)
	{
		_target = target;
		_rotationOffset = offset;
		// Init places the camera immediately, so target must not be null here.
		Init();	
	}
	
	
	
	public void SetRotation(ref float x, ref float y)
	{	// "clamp" y value
		// The first argument is yaw and the second is pitch. They are stored swapped, so
		// _targetRotationX holds pitch.
		y = ClampAngle(y, _yMinLimit, _yMaxLimit);
		
		_targetRotationX = y;
		_targetRotationY = x;
	}
	
	public void SetDistance(float distanceFactor)
	{
		// When _zoom is set, each LateUpdate overwrites this.
		_distance = Mathf.Lerp (DistanceMin, DistanceMax, distanceFactor);	
	}
	
	public void EnableOrbit()
	{
		enabled = true;
	}
	
	public void DisableOrbit()
	{		
		enabled = false;
	}
	
	private void Init()
	{
		_distance = DistanceMin;
		
		_targetRotationY = _yMinLimit;

		float x, y;
		Vector2 initial = InitialRotation;
		x = initial.x;
		y = initial.y;

		SetRotation(ref x, ref y);
		
		_currentRotationX = _targetRotationX;
		_currentRotationY = _targetRotationY;

		SetRotation(_currentRotationX, _currentRotationY, _distance);
	}

	// Update is called once per frame
	void LateUpdate ()
	{
		if( _target == null )
			return; 
		
		_currentRotationX = Mathf.Lerp(_currentRotationX, _targetRotationX, Time.deltaTime * _speed);
		_currentRotationY = Mathf.Lerp(_currentRotationY, _targetRotationY, Time.deltaTime * _speed);
		
		if (_zoom)
		{
			// Pitch maps to distance. With the defaults of 10 to 45 degrees and 1 to 5 units,
			// pitch 27.5 gives factor 0.5 and distance 3.
			float factor = (_currentRotationX - _yMinLimit) / (_yMaxLimit - _yMinLimit);	
			_distance = Mathf.Lerp (DistanceMin, DistanceMax, factor);
		}
		
		_distance = Mathf.Clamp(_distance, DistanceMin, DistanceMax);
		SetRotation(_currentRotationX, _currentRotationY, _distance);
	}
	
	public void SetRotation(float x, float y, float distance)
	{
		Quaternion rotation = Quaternion.Euler(x, y, 0);
		Vector3 offset = new Vector3(0.0f, 0.0f, -distance);
		Vector3 position = rotation * offset + _target.position;
			
		transform.rotation = rotation;			
		transform.position = position;	
		// The offset is applied after placement, so it turns the view without moving the camera.
		transform.Rotate(_rotationOffset);
	}
	
	float ClampAngle (float angle, float min, float max)
	{
		if (angle < -360)
		{
			angle += 360;
		}
			
		if (angle > 360)
		{
			angle -= 360;
		}
		return Mathf.Clamp(angle, min, max);
	}
}
