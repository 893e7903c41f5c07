/*
 * Turns device tilt into smoothed aileron, elevator and rudder values, with the aircraft's own
 * bank and attitude fed back into the targets. Calibrate records the neutral tilt and zeroes the
 * smoothed state. CalulateAerofoils then compares each reading against that neutral, derives the
 * rudder from bank alone, and steers the body with the unsmoothed aileron target.
 */
using UnityEngine;

public class ArcadeAirplaneController : AirplaneController
{
	float _aileron, _rudder, _elevator;
	float _rudderTilt;							// tilt angle
	
	Vector3 _neutralPositionY;					// aircraft initial orientation vectors
	Vector3 _neutralPositionZ;
	
	/// <summary>
	/// The value is ignored here, because the rudder target is rebuilt from bank on every call.
	/// </summary>
	public override void SetRudder (float value) {
	}
	
	public override void Calibrate ()
	{
		// save user neutral position vectors
		_neutralPositionY = Input.acceleration;
		// Only the Y reference comes from the device. The Z reference is a fixed vector, so roll
		// has no per-user neutral.
		_neutralPositionZ = new Vector3 (0, 0, -1f);

		// calibrate vectors to a virtual neutral initial position, used for calculation reference only
		// accelerometer values are relative to the iPhone/iPad horizontal orientation, we want to consider it inclined horizontally
		VectorUtil.RotateX (ref _neutralPositionY, Mathf.PI / 2);		// rotate Y and Z axis
		VectorUtil.RotateY (ref _neutralPositionZ, Mathf.PI / 2);

		_aileron = _rudder = _elevator = _rudderTilt = 0;
	}
	
	protected override void CalulateAerofoils (out float aileron, out float elevator, out float rudder)
	{
		// get accelerometer reading
		Vector3 gravity = Input.acceleration.normalized;

		// calculate variations with dot product
		float aileronTilt = VectorUtil.Dot2d (gravity.x, gravity.z, _neutralPositionZ.x, _neutralPositionZ.z) * Airplane.Config.RollMultiplier;
		float elevatorTilt = VectorUtil.Dot2d (gravity.y, gravity.z, _neutralPositionY.y, _neutralPositionY.z) * Airplane.Config.PitchMultiplier;
		
		// sines of the airplane's angles
		float bankSine = Mathf.Sin (Airplane.Aircraft.GetBankDegrees () * Mathf.Deg2Rad);
		// These are sines, not radians. A 30 degree bank gives 0.5, which is added to the aileron
		// target.
		float attitudeSine = Mathf.Sin (Airplane.Aircraft.GetAttitudeDegrees () * Mathf.Deg2Rad);
		
		// apply bank & attitude
		float aileronValue = aileronTilt + bankSine;
		float elevatorValue = elevatorTilt - attitudeSine;

		// calculate rudder implicitly
		_rudderTilt = bankSine * Airplane.Config.RudderFactor;

		// smooth fly
		_aileron = Mathf.Lerp (_aileron, aileronValue, Airplane.Config.AileronSmooth);
		_elevator = Mathf.Lerp (_elevator, elevatorValue, Airplane.Config.ElevatorSmooth);
		// Lerp clamps its factor to 0..1. With a smooth of 0.1, a value at 0 chasing 1 reaches 0.1
		// and then 0.19.
		_rudder = Mathf.Lerp (_rudder, _rudderTilt, Airplane.Config.RudderSmooth);

		// output
		aileron = _aileron;
		elevator = _elevator;
		rudder = _rudder;
		
		// steer the airplane's body
		Airplane.Steer (aileronValue);
	}
}
