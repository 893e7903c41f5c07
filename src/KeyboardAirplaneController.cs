/*
 * Flies the aircraft from Unity's Horizontal and Vertical input axes. Aileron and elevator are
 * smoothed toward those axes, and the rudder is smoothed toward a value set from outside.
 */
using UnityEngine;

public class KeyboardAirplaneController : AirplaneController
{
	float _aileron, _rudder, _elevator;
	float _rudderTilt;							// tilt angle
	
	public override void SetRudder (float value) {
		_rudderTilt = value;
	}
	
	public override void Calibrate ()
	{
		// Clears the axis values, so smoothing restarts from rest after calibration.
		Input.ResetInputAxes();		

		_aileron = _rudder = _elevator = _rudderTilt = 0;
	}
	
	protected override void CalulateAerofoils (out float aileron, out float elevator, out float rudder)
	{
		// get input
		float hor = Input.GetAxis("Horizontal");
		float ver = Input.GetAxis("Vertical");
		float aileronTilt = hor;
		float attitudeSine = Mathf.Sin (Airplane.Aircraft.GetAttitudeDegrees () * Mathf.Deg2Rad);

		// With Vertical at 1 and an attitude of 90 degrees, the sine is 1 and the elevator target
		// becomes 0.
		float elevatorTilt = ver - attitudeSine;

		// smooth fly
		_aileron = Mathf.Lerp (_aileron, aileronTilt, Airplane.Config.AileronSmooth);
		_elevator = Mathf.Lerp (_elevator, elevatorTilt, Airplane.Config.ElevatorSmooth);
		_rudder = Mathf.Lerp (_rudder, _rudderTilt, Airplane.Config.RudderSmooth);

		// output
		aileron = _aileron;
		elevator = _elevator;
		rudder = _rudder;

		// steer the airplane's body
		Airplane.Steer (aileron);
	}
}
