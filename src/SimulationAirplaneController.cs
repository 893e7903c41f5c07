/*
 * Turns device tilt into aileron and elevator targets with no attitude feedback, while the rudder
 * still follows bank. Both reference vectors come from one calibration reading, rotated about
 * different axes. Each call compares the current normalized reading against them before smoothing.
 */
using UnityEngine;

public class SimulationAirplaneController : AirplaneController
{
	float _aileron, _rudder, _elevator;
	float _rudderTilt;							// tilt angle
	
	Vector3 _neutralPositionY;					// aircraft initial orientation vectors
	Vector3 _neutralPositionZ;
	
	/// <summary>
	/// The value is ignored, because the rudder target comes from bank on every call.
	/// </summary>
	public override void SetRudder (float value) {
	}
	
	public override void Calibrate ()
	{
		// save user neutral position vectors
		_neutralPositionY = Input.acceleration.normalized;
		// Unlike the other Calibrate methods, this one does not zero the smoothed values, so the
		// outputs glide on from their last state.
		_neutralPositionZ = Input.acceleration.normalized;

		// calibrate vectors to a virtual neutral initial position, used for calculation reference only
		// accelerometer values are relative to the iPhone/iPad horizontal orientation, we want to consider it inclined horizontally
		VectorUtil.RotateX (ref _neutralPositionY, Mathf.PI / 2);		// rotate Y and Z axis
		VectorUtil.RotateY (ref _neutralPositionZ, Mathf.PI / 2);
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
		
		float aileronValue = aileronTilt;
		// Tilt maps straight to the targets. Attitude is never read, and bank only drives the
		// rudder.
		float elevatorValue = elevatorTilt;

		// calculate rudder implicitly
		_rudderTilt = bankSine * Airplane.Config.RudderFactor;

		// smooth fly
		_aileron = Mathf.Lerp (_aileron, aileronValue, Airplane.Config.AileronSmooth);
		_elevator = Mathf.Lerp (_elevator, elevatorValue, Airplane.Config.ElevatorSmooth);
		_rudder = Mathf.Lerp (_rudder, _rudderTilt, Airplane.Config.RudderSmooth);

		// output
		aileron = _aileron;
		elevator = _elevator;
		rudder = _rudder;
		
		// steer the airplane's body
		Airplane.Steer (aileron);
	}
}
