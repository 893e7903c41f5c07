using UnityEngine;

/// A camera mode of an aircraft; Aircraft switches them on and off.
public class AircraftCamera : MonoBehaviour
{
	/// Snaps to the default view.
	public virtual void Reset()
	{
	}

	public virtual void Shake(float intensity, float force, float density, bool loop = false)
	{
	}

	public virtual void StopShake()
	{
	}
}
