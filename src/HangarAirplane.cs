/*
 * Holds inspector-set figures for an aircraft in the hangar and exposes them read-only. These are
 * the camera distance bounds, defaulting to 10 and 20, plus max speed, handling and weight.
 */
using UnityEngine;

public class HangarAirplane : MonoBehaviour
{
	[SerializeField]
	float _cameraDistanceMin = 10, _cameraDistanceMax = 20;
	
	[SerializeField]
	float _maxSpeed;
	
	[SerializeField]
	float _handling;
	
	[SerializeField]
	float _weight;
	
	public float CameraDistanceMin 
	{ 
		get 
		{
			return _cameraDistanceMin;
		} 
	}
	
	public float CameraDistanceMax 
	{ 
		get 
		{
			return _cameraDistanceMax;
		} 
	}
	
	public float MaxSpeed 
	{ 
		get 
		{
			return _maxSpeed;
		} 
	}
	
	public float Handling 
	{ 
		get 
		{
			return _handling;
		} 
	}
	
	public float Weight 
	{ 
		get 
		{
			return _weight;
		} 
	}
}
