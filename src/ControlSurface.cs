using UnityEngine;

/// A movable surface on a wing (aileron, elevator or rudder). Airplane.SetAerofoils sets its input; the
/// deflection follows at a limited rate and the SimpleWing on the same object turns with it.
public class ControlSurface : MonoBehaviour
{
	public enum SurfaceType { Aileron, Elevator, Rudder }

	[SerializeField] private SurfaceType _type;
	/// Deflection at a full input; a negative value reverses the surface (the left aileron).
	[SerializeField] private float _maxDeflection = 30f;
	/// Degrees per second.
	[SerializeField] private float _speed = 150f;

	private float _target;

	public SurfaceType Type { get { return _type; } }

	public float CurrentDeflection { get; private set; }

	public void SetInput(float value)
	{
		_target = Mathf.Clamp(value, -1f, 1f) * _maxDeflection;
	}

	void FixedUpdate()
	{
		CurrentDeflection = Mathf.MoveTowards(CurrentDeflection, _target, _speed * Time.deltaTime);
	}
}
