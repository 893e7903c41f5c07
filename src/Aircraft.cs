using UnityEngine;

/// The instruments and cameras of a flying airplane (on the root, beside Airplane and the Rigidbody).
/// Bank is positive with the left wing down, attitude positive with the nose up.
public class Aircraft : MonoBehaviour
{
	const float MetersPerSecondToKnots = 1.943844f;
	const float MetersPerSecondToFeetPerMinute = 196.8504f;

	private Rigidbody _body;
	private AircraftCamera[] _cameras;
	private int _current = -1;

	/// The camera mode ChangeCamera chose last (null before).
	public AircraftCamera AircraftCamera
	{
		get { return _current >= 0 ? _cameras[_current] : null; }
	}

	void Awake()
	{
		_body = GetComponent<Rigidbody>();
		_cameras = GetComponentsInChildren<AircraftCamera>(true);
		DisableAllCameras();
	}

	public float GetBankDegrees()
	{
		return Mathf.Atan2(transform.right.y, transform.up.y) * Mathf.Rad2Deg;
	}

	public float GetAttitudeDegrees()
	{
		return Mathf.Asin(Mathf.Clamp(transform.forward.y, -1f, 1f)) * Mathf.Rad2Deg;
	}

	/// Compass heading, 0..360, 0 along +z and 90 along +x.
	public float GetHeadingDegrees()
	{
		Vector3 f = transform.forward;
		float heading = Mathf.Atan2(f.x, f.z) * Mathf.Rad2Deg;
		return heading < 0 ? heading + 360f : heading;
	}

	public float GetAirspeedKnots()
	{
		return _body.velocity.magnitude * MetersPerSecondToKnots;
	}

	public float GetRateOfClimbFPM()
	{
		return _body.velocity.y * MetersPerSecondToFeetPerMinute;
	}

	/// Switches to the next camera mode (the first one on the first call).
	public void ChangeCamera()
	{
		if (_cameras.Length == 0)
		{
			return;
		}
		int next = (_current + 1) % _cameras.Length;
		DisableAllCameras();
		_current = next;
		_cameras[next].enabled = true;
	}

	public void DisableAllCameras()
	{
		foreach (AircraftCamera c in _cameras)
		{
			c.enabled = false;
		}
	}
}
