/*
 * Turns a gauge needle from its stored local rotation by an angle mapped linearly from a value
 * range onto an angle range. It also plays an alert tween while the value is below the selected
 * plane's cruise start speed at altitudes above 10. Init must run first, since it stores the
 * initial rotation, normalizes the axis and configures both speed helpers.
 */
using System;
using UnityEngine;

public class HudInstrumentNeedle : MonoBehaviour
{
	[SerializeField]
	private float _minValue;

	[SerializeField]
	private float _maxValue = 1f;

	[SerializeField]
	private float _minAngleDegrees;

	[SerializeField]
	private float _maxAngleDegrees = 360f;

	[SerializeField]
	private Vector3 _rotationAxis = new Vector3(0f, 0f, 1f);

	private Quaternion _initialRotation = Quaternion.identity;

	[SerializeField]
	private SpeedHelper _cruiseSpeed;

	[SerializeField]
	private SpeedHelper _dangerSpeed;

	[SerializeField]
	private TweenAlpha _alertTween;

	public void Init()
	{
		_rotationAxis.Normalize();
		_initialRotation = gameObject.transform.localRotation;
		_cruiseSpeed.SetValues(App.User.SelectedAirplane, true, _maxValue, _minValue, _minAngleDegrees, _maxAngleDegrees);
		_dangerSpeed.SetValues(App.User.SelectedAirplane, false, _maxValue, _minValue, _minAngleDegrees, _maxAngleDegrees);
	}

	public void SetNeedleValue(float instrumentValue, float altitude)
	{
		if (instrumentValue < App.User.SelectedAirplane.CruiseSpeedStart && altitude > 10f)
		{
			if (!_alertTween.enabled)
			{
				_alertTween.PlayForward();
			}
		}
		else if (_alertTween.enabled)
		{
			// Resetting before disabling puts the tween back at its start, so the next alert plays
			// from the beginning.
			_alertTween.ResetToBeginning();
			_alertTween.enabled = false;
		}
		instrumentValue = Mathf.Clamp(instrumentValue, _minValue, _maxValue);
		// With values 0 to 100 and angles 0 to 270, a value of 50 gives fraction 0.5 and an angle
		// of 135. The rotation is reset before Rotate, so angles never accumulate across calls.
		float fraction = (instrumentValue - _minValue) / (_maxValue - _minValue);
		fraction = Mathf.Clamp(fraction, 0f, 1f);
		float angle = _minAngleDegrees + (_maxAngleDegrees - _minAngleDegrees) * fraction;
		gameObject.transform.localRotation = _initialRotation;
		gameObject.transform.Rotate(_rotationAxis, angle);
	}
}
