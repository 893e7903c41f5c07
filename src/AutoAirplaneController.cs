/*
 * Flies the aircraft from values pushed in through SetHorizontal, SetVertical and SetRudder. Each
 * call smooths the outputs toward those targets and steers with the smoothed aileron.
 */
using UnityEngine;

public class AutoAirplaneController : AirplaneController
{
	float _aileron, _rudder, _elevator;
	float _rudderTilt;							// tilt angle

	/// <summary>
	/// These hold until they are set again. Calibrate zeroes the smoothed outputs but leaves these
	/// untouched.
	/// </summary>
	float _horizontal, _vertical;
	
	public override void SetRudder (float value) {
		_rudderTilt = value;
	}
	
	public override void Calibrate ()
	{
		Input.ResetInputAxes();

		_aileron = _rudder = _elevator = _rudderTilt = 0;
	}
	
	public void SetHorizontal(float v)
	{
		_horizontal = v;
	}

	public void SetVertical(float v)
	{
		_vertical = v;
	}

	protected override void CalulateAerofoils (out float aileron, out float elevator, out float rudder)
	{
		float aileronTilt = _horizontal;
		float attitudeSine = Mathf.Sin (Airplane.Aircraft.GetAttitudeDegrees () * Mathf.Deg2Rad);

		// Subtracting the attitude sine pulls the elevator target back. At an attitude of 30
		// degrees with _vertical at 0, the target is -0.5.
		float elevatorTilt = _vertical - attitudeSine;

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
