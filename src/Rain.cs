using UnityEngine;

/// The level's rain effect: it follows the airplane while flying, or the main camera in cutscenes.
public class Rain : MonoBehaviour
{
	/// Where the rain falls from, relative to the followed object's heading.
	[SerializeField] private Vector3 _offset = new Vector3(0f, 15f, 20f);

	private Transform _target;

	public void InitAirplaneRain(Airplane airplane)
	{
		Follow(airplane.transform);
	}

	public void InitCameraRain()
	{
		Follow(Camera.main != null ? Camera.main.transform : null);
	}

	void Follow(Transform target)
	{
		_target = target;
		gameObject.SetActive(true);
		LateUpdate();
	}

	void LateUpdate()
	{
		if (_target != null)
		{
			transform.position = _target.position + Quaternion.Euler(0f, _target.eulerAngles.y, 0f) * _offset;
		}
	}
}
