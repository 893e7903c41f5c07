using UnityEngine;

/// Moves its object along a Track (a race rival, a car, a boat): at a speed scaled by the control
/// points' speed factors, facing the way and banked by their angles. LevelController pauses it.
public class FollowTrackAI : MonoBehaviour
{
	[SerializeField] private Track _track;
	/// m/s.
	[SerializeField] private float _speed = 30f;
	/// Starts the track again at its end.
	[SerializeField] private bool _loop = true;
	/// How fast it turns toward the way ahead.
	[SerializeField] private float _turnSmooth = 5f;

	private Vector3[] _path;
	private int _next = 1;
	private bool _paused;

	void Start()
	{
		_path = _track.GetPath();
		if (_path.Length > 0)
		{
			transform.position = _path[0];
		}
	}

	public void Pause()
	{
		_paused = true;
	}

	public void Resume()
	{
		_paused = false;
	}

	void Update()
	{
		float dt = GameTime.DeltaTime;
		if (_paused || dt <= 0f || _path == null || _next >= _path.Length)
		{
			return;
		}
		TrackControlPoint[] points = _track.ControlPoints;
		int perPoint = _track.BetweenNodeCount + 1;
		int from = Mathf.Clamp((_next - 1) / perPoint, 0, points.Length - 1);
		int to = Mathf.Min(from + 1, points.Length - 1);
		float k = ((_next - 1) % perPoint) / (float)perPoint;

		float step = _speed * Mathf.Lerp(points[from].SpeedFactor, points[to].SpeedFactor, k) * dt;
		while (step > 0f && _next < _path.Length)
		{
			Vector3 way = _path[_next] - transform.position;
			float distance = way.magnitude;
			if (distance > step)
			{
				transform.position += way * (step / distance);
				break;
			}
			transform.position = _path[_next];
			step -= distance;
			if (++_next >= _path.Length && _loop)
			{
				transform.position = _path[0];
				_next = 1;
				break;
			}
		}
		if (_next < _path.Length)
		{
			Vector3 ahead = _path[_next] - transform.position;
			if (ahead.sqrMagnitude > 1e-4f)
			{
				Quaternion look = Quaternion.LookRotation(ahead) * Quaternion.Euler(0f, 0f, Mathf.LerpAngle(points[from].Angle, points[to].Angle, k));
				transform.rotation = Quaternion.Slerp(transform.rotation, look, Mathf.Clamp01(_turnSmooth * dt));
			}
		}
	}
}
