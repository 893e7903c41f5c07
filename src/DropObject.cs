using UnityEngine;

/// A prop an airplane drops (a parcel, a banner...): a prefab spawned under the airplane.
public class DropObject : MonoBehaviour
{
	/// Stays on the drop anchor and moves with the airplane.
	[SerializeField] private bool _keepAttached;
	/// Leaves with the airplane's velocity instead of from rest.
	[SerializeField] private bool _keepVelocity = true;
	/// Seconds before a released prop is removed (0: never).
	[SerializeField] private float _lifeTime = 30f;

	public bool KeepAttached { get { return _keepAttached; } }

	public bool KeepVelocity { get { return _keepVelocity; } }

	void Start()
	{
		if (!_keepAttached && _lifeTime > 0)
		{
			Destroy(gameObject, _lifeTime);
		}
	}
}
