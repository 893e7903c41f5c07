/*
 * The flying airplane: the root of its prefab, beside a Rigidbody and an Aircraft. SimpleWing children make
 * the lift and drag; this adds the engine thrust, moves the control surfaces, keeps the wheels or floats on
 * the ground or water, and runs the flight state from speed, height above the surface and contact. A hard
 * touchdown (sinking too fast, too much bank or pitch, on a surface it can't land on) is a crash.
 * Signs: aileron + rolls right, elevator + lifts the nose, rudder + yaws left, Steer + yaws right.
 */
using System;
using System.Collections;
using UnityEngine;

public class Airplane : MonoBehaviour
{
	public enum State { Taxing, Takeoff, GainAltitude, Flying, Landing, LandingReduceSpeed, Landed, Crashed }

	const float ContactHeight = 0.1f;
	const float LiftOffHeight = 0.5f;
	const float LateralGrip = 5f;
	const float WaterDrag = 0.3f;
	const float WaterDragSpeed = 5f;

	[SerializeField] private AirplaneController.ControllerConfig _config = new AirplaneController.ControllerConfig();
	/// The visual part that turbulence shakes.
	[SerializeField] private GameObject _model;
	/// Holds the wheel colliders: shown when the gear is open, hidden when closed.
	[SerializeField] private GameObject _landingGear;
	[SerializeField] private Powerup _powerup;
	[SerializeField] private Transform _dropAnchor;
	/// Newtons at full throttle.
	[SerializeField] private float _maxThrust = 5000f;
	/// Throttle change per second.
	[SerializeField] private float _throttleRate = 0.5f;
	/// m/s² while braking on the ground.
	[SerializeField] private float _brakeDeceleration = 5f;
	/// Yaw rate (rad/s) at a full steer on the ground, and yaw acceleration (rad/s²) in the air.
	[SerializeField] private float _groundSteerRate = 0.6f;
	[SerializeField] private float _airSteerRate = 0.3f;
	/// m/s: Taxing below, Takeoff above on the ground; Landed below _landedSpeed.
	[SerializeField] private float _takeoffSpeed = 15f;
	[SerializeField] private float _landedSpeed = 1.5f;
	/// Metres above the surface: GainAltitude becomes Flying above the first, Flying becomes Landing
	/// below the second when sinking.
	[SerializeField] private float _flyingAltitude = 30f;
	[SerializeField] private float _landingAltitude = 20f;
	/// Limits of a safe touchdown: sink speed (m/s) and degrees.
	[SerializeField] private float _maxTouchdownSpeed = 5f;
	[SerializeField] private float _maxBank = 25f;
	[SerializeField] private float _maxPitchDown = 15f;
	[SerializeField] private float _maxPitchUp = 30f;
	/// Floats: can sit on water (a land airplane crashes there).
	[SerializeField] private bool _landOnWater;
	[SerializeField] private float _wingSpan = 10f;
	/// Left in place of the model at a crash (its Exploder scatters the parts), from the scene's pool.
	[SerializeField] private GameObject _wreckPrefab;

	private Rigidbody _body;
	private ControlSurface[] _surfaces;
	private Collider[] _colliders;
	private int _surfaceMask;
	private int _waterLayer;
	private State _state = State.Taxing;
	private bool _enginesOn;
	private bool _paused;
	private bool _cutscene;
	private bool _contact = true;
	private float _throttle;
	private float _targetThrottle;
	private Vector3 _lastVelocity;
	private Vector3 _pausedVelocity;
	private Vector3 _pausedSpin;
	private DropObject _dropObject;
	private GameObject _wreck;

	public event Action<Airplane, State, State> EventStateChanged;
	public event Action EventEnterDropZone;
	public event Action EventExitDropZone;
	public event Action<DropObject> EventObjectDropped;

	public Aircraft Aircraft { get; private set; }

	public AirplaneController.ControllerConfig Config { get { return _config; } }

	public GameObject Model { get { return _model; } }

	public Vector3 Position { get { return transform.position; } }

	public bool SteerEnabled { get; set; } = true;
	public bool AileronEnabled { get; set; } = true;
	public bool ElevatorEnabled { get; set; } = true;
	public bool RudderEnabled { get; set; } = true;

	public bool BrakesEnabled { get; private set; }

	public bool LandingGearEnabled { get; private set; } = true;

	public string PowerUpName { get { return _powerup != null ? _powerup.Name : string.Empty; } }

	void Awake()
	{
		_body = GetComponent<Rigidbody>();
		Aircraft = GetComponent<Aircraft>();
		_surfaces = GetComponentsInChildren<ControlSurface>(true);
		_colliders = GetComponentsInChildren<Collider>(true);
		_surfaceMask = LayerMask.GetMask("Terrain", "Water");
		_waterLayer = LayerMask.NameToLayer("Water");
		LandingGearEnabled = _landingGear == null || _landingGear.activeSelf;
	}

	public State GetCurrentState()
	{
		return _state;
	}

	public float GetWingSpan()
	{
		return _wingSpan;
	}

	/// Height of the airplane's lowest point above the ground or water under it.
	public float GetRelativeAltitude()
	{
		bool water;
		return LowestPoint() - SurfaceHeight(out water);
	}

	public void StartEngines()
	{
		_enginesOn = true;
	}

	public void StopEngines()
	{
		_enginesOn = false;
	}

	public void SetThrottle(float value)
	{
		_targetThrottle = Mathf.Clamp01(value);
	}

	public void SetAerofoils(float aileron, float elevator, float rudder)
	{
		foreach (ControlSurface surface in _surfaces)
		{
			switch (surface.Type)
			{
				case ControlSurface.SurfaceType.Aileron: surface.SetInput(AileronEnabled ? aileron : 0f); break;
				case ControlSurface.SurfaceType.Elevator: surface.SetInput(ElevatorEnabled ? elevator : 0f); break;
				case ControlSurface.SurfaceType.Rudder: surface.SetInput(RudderEnabled ? rudder : 0f); break;
			}
		}
	}

	/// Turns the body: the nose wheel on the ground, a yaw push in the air.
	public void Steer(float value)
	{
		if (!SteerEnabled || _paused || _cutscene || _state == State.Crashed)
		{
			return;
		}
		Vector3 up = transform.up;
		if (_contact)
		{
			float rolling = Mathf.Clamp01(_body.velocity.magnitude / 5f);
			float yawRate = Vector3.Dot(_body.angularVelocity, up);
			_body.AddTorque(up * ((value * _groundSteerRate * rolling - yawRate) * 5f), ForceMode.Acceleration);
		}
		else
		{
			_body.AddTorque(up * (value * _airSteerRate), ForceMode.Acceleration);
		}
	}

	public void ActivateWheelsBrake()
	{
		BrakesEnabled = true;
	}

	public void ReleaseWheelsBrake()
	{
		BrakesEnabled = false;
	}

	public void OpenLandingGear()
	{
		SetLandingGear(true);
	}

	public void CloseLandingGear()
	{
		SetLandingGear(false);
	}

	void SetLandingGear(bool open)
	{
		LandingGearEnabled = open;
		if (_landingGear != null)
		{
			_landingGear.SetActive(open);
		}
	}

	public void TogglePowerUp()
	{
		if (_powerup != null && !_paused)
		{
			_powerup.Toggle(_state);
		}
	}

	/// Freezes the body where it is, and the powerup.
	public void Pause()
	{
		if (_paused)
		{
			return;
		}
		_paused = true;
		_pausedVelocity = _body.velocity;
		_pausedSpin = _body.angularVelocity;
		_body.isKinematic = true;
		if (_powerup != null)
		{
			_powerup.OnPause();
		}
	}

	public void Resume()
	{
		if (!_paused)
		{
			return;
		}
		_paused = false;
		_body.isKinematic = _cutscene;
		_body.velocity = _pausedVelocity;
		_body.angularVelocity = _pausedSpin;
		if (_powerup != null)
		{
			_powerup.OnResume();
		}
	}

	/// Puts the airplane back in a saved pose and motion (airborne starts, checkpoints), un-crashed and running.
	public void RestoreSnapshot(AirplaneSnapshot snapshot)
	{
		Resume();
		StopAllCoroutines();
		Wreck(false);
		_cutscene = false;
		_body.isKinematic = false;
		transform.position = snapshot.Position;
		transform.rotation = snapshot.Rotation;
		_body.velocity = _lastVelocity = snapshot.Velocity;
		_body.angularVelocity = Vector3.zero;
		_enginesOn = true;
		_throttle = _targetThrottle = snapshot.Throttle;
		_contact = GetRelativeAltitude() < ContactHeight;
		SetState(snapshot.State);
	}

	/// A crash takes the wreck from the scene's pool in place of the model; a restore gives it back.
	void Wreck(bool crashed)
	{
		if (_wreckPrefab == null || crashed == (_wreck != null))
		{
			return;
		}
		if (crashed)
		{
			_wreck = (GameObject)Framework.SceneGameObjectPool.Pool.Instantiate(_wreckPrefab, transform.position, transform.rotation);
			_wreck.GetComponentInChildren<Exploder>(true).gameObject.SetActive(true);
		}
		else
		{
			Framework.SceneGameObjectPool.Pool.Destroy(_wreck);
			_wreck = null;
		}
		_model.SetActive(!crashed);
	}

	/// The pose and motion now, for RestoreSnapshot (a crash is saved as flying).
	public AirplaneSnapshot TakeSnapshot()
	{
		return new AirplaneSnapshot(transform.position, transform.rotation, _body.velocity, _targetThrottle,
			_state == State.Crashed ? State.Flying : _state);
	}

	/// The end-of-mission fly-by: moves the frozen airplane from one pose to the other.
	public void StartCutseneState(Transform start, Transform end, float duration)
	{
		StopAllCoroutines();
		StartCoroutine(Cutscene(start, end, duration));
	}

	IEnumerator Cutscene(Transform start, Transform end, float duration)
	{
		_cutscene = true;
		_body.isKinematic = true;
		for (float t = 0; t < duration; t += Time.deltaTime)
		{
			transform.position = Vector3.Lerp(start.position, end.position, t / duration);
			transform.rotation = Quaternion.Slerp(start.rotation, end.rotation, t / duration);
			yield return null;
		}
		transform.position = end.position;
		transform.rotation = end.rotation;
	}

	/// Arms the drop button with the zone's object (the objective judges the zone itself).
	public void EnterDropZone(DropObject dropObject, DropMissionObjective.DropZone zone)
	{
		_dropObject = dropObject;
		if (EventEnterDropZone != null)
		{
			EventEnterDropZone();
		}
	}

	public void ExitDropZone()
	{
		_dropObject = null;
		if (EventExitDropZone != null)
		{
			EventExitDropZone();
		}
	}

	/// Drops count copies of the drop zone's object, interval seconds apart.
	public void DropObject(int count, float interval)
	{
		if (_dropObject != null && !_paused)
		{
			StartCoroutine(Drop(_dropObject, count, interval));
		}
	}

	IEnumerator Drop(DropObject prefab, int count, float interval)
	{
		for (int i = 0; i < count; i++)
		{
			if (i > 0)
			{
				yield return new WaitForSeconds(interval);
			}
			Transform anchor = _dropAnchor != null ? _dropAnchor : transform;
			GameObject drop = Instantiate(prefab.gameObject, anchor.position, prefab.transform.rotation) as GameObject;
			if (prefab.KeepAttached)
			{
				drop.transform.parent = anchor;
			}
			Rigidbody dropBody = drop.GetComponent<Rigidbody>();
			if (prefab.KeepVelocity && dropBody != null)
			{
				dropBody.velocity = _body.velocity;
			}
			if (EventObjectDropped != null)
			{
				EventObjectDropped(drop.GetComponent<DropObject>());
			}
		}
	}

	void FixedUpdate()
	{
		float dt = Time.deltaTime;
		if (_paused || _cutscene)
		{
			return;
		}
		if (_state == State.Crashed)
		{
			// The wreck drags to a stop.
			_body.velocity *= Mathf.Max(0f, 1f - 2f * dt);
			_body.angularVelocity *= Mathf.Max(0f, 1f - 2f * dt);
			return;
		}
		_throttle = Mathf.MoveTowards(_throttle, _enginesOn ? _targetThrottle : 0f, _throttleRate * dt);
		if (_throttle > 0f)
		{
			_body.AddForce(transform.forward * (_throttle * _maxThrust));
		}

		bool water;
		float surface = SurfaceHeight(out water);
		float altitude = LowestPoint() - surface;
		bool contact = altitude < ContactHeight;
		Vector3 v = _body.velocity;
		float sinkSpeed = -Mathf.Min(v.y, _lastVelocity.y);
		bool touchdown = contact && !_contact;
		_lastVelocity = v;
		_contact = contact;

		if (!contact)
		{
			UpdateAirState(altitude, v.y);
			return;
		}
		float pitch = Aircraft.GetAttitudeDegrees();
		if ((water ? !_landOnWater : !LandingGearEnabled) || (touchdown && sinkSpeed > _maxTouchdownSpeed)
			|| Mathf.Abs(Aircraft.GetBankDegrees()) > _maxBank || pitch < -_maxPitchDown || pitch > _maxPitchUp)
		{
			_enginesOn = false;
			_throttle = _targetThrottle = 0f;
			Wreck(true);
			SetState(State.Crashed);
			return;
		}
		if (water)
		{
			Float(-altitude, v, dt);
		}
		else
		{
			Roll(v, dt);
		}
		UpdateGroundState(v.magnitude);
	}

	/// The wheels don't slide sideways; the brakes slow the airplane down.
	void Roll(Vector3 v, float dt)
	{
		Vector3 side = transform.right;
		_body.AddForce(side * (-Vector3.Dot(v, side) * LateralGrip), ForceMode.Acceleration);
		Vector3 flat = new Vector3(v.x, 0f, v.z);
		float speed = flat.magnitude;
		if (BrakesEnabled && speed > 0.01f)
		{
			_body.AddForce(flat * (-Mathf.Min(_brakeDeceleration, speed / dt) / speed), ForceMode.Acceleration);
		}
	}

	/// Floats on the surface: held up, not sinking, slowed by the water, no roll.
	void Float(float depth, Vector3 v, float dt)
	{
		if (depth > 0f)
		{
			transform.position += Vector3.up * depth;
		}
		v.y = Mathf.Max(v.y, 0f);
		Vector3 flat = new Vector3(v.x, 0f, v.z);
		float speed = flat.magnitude;
		if (speed > 0.01f)
		{
			v -= flat * (Mathf.Min(speed, WaterDragSpeed) * WaterDrag * dt / speed);
		}
		_body.velocity = v;
		Vector3 spin = _body.angularVelocity;
		_body.angularVelocity = spin - Vector3.Project(spin, transform.forward);
		_body.AddForce(-Physics.gravity, ForceMode.Acceleration);
	}

	void UpdateGroundState(float speed)
	{
		switch (_state)
		{
			case State.GainAltitude:
				SetState(State.Takeoff);
				break;
			case State.Flying:
			case State.Landing:
				SetState(State.LandingReduceSpeed);
				break;
			case State.Taxing:
				if (speed >= _takeoffSpeed) SetState(State.Takeoff);
				break;
			case State.Takeoff:
				if (speed < _takeoffSpeed) SetState(State.Taxing);
				break;
			case State.LandingReduceSpeed:
				if (speed < _landedSpeed) SetState(State.Landed);
				else if (_enginesOn && _targetThrottle > 0.5f && speed >= _takeoffSpeed) SetState(State.Takeoff);
				break;
			case State.Landed:
				if (_enginesOn && _throttle > 0f && speed > _landedSpeed) SetState(State.Taxing);
				break;
		}
	}

	void UpdateAirState(float altitude, float climb)
	{
		switch (_state)
		{
			case State.Taxing:
			case State.Takeoff:
			case State.Landed:
				if (altitude > LiftOffHeight) SetState(State.GainAltitude);
				break;
			case State.LandingReduceSpeed:
				if (altitude > LiftOffHeight) SetState(State.Landing);
				break;
			case State.GainAltitude:
				if (altitude >= _flyingAltitude) SetState(State.Flying);
				break;
			case State.Flying:
				if (altitude < _landingAltitude && climb < 0f) SetState(State.Landing);
				break;
			case State.Landing:
				if (altitude > _flyingAltitude) SetState(State.Flying);
				break;
		}
	}

	void SetState(State state)
	{
		if (state == _state)
		{
			return;
		}
		State previous = _state;
		_state = state;
		if (_powerup != null)
		{
			_powerup.OnAirplaneStateChange(previous, state);
		}
		if (EventStateChanged != null)
		{
			EventStateChanged(this, previous, state);
		}
	}

	/// The lowest point of the airplane's solid colliders.
	float LowestPoint()
	{
		float low = float.PositiveInfinity;
		foreach (Collider c in _colliders)
		{
			if (c != null && c.enabled && !c.isTrigger && c.gameObject.activeInHierarchy)
			{
				low = Mathf.Min(low, c.bounds.min.y);
			}
		}
		return float.IsPositiveInfinity(low) ? transform.position.y : low;
	}

	/// Height of the ground or water straight below (0 when there is none).
	float SurfaceHeight(out bool water)
	{
		RaycastHit hit;
		water = false;
		if (!Physics.Raycast(transform.position + Vector3.up, Vector3.down, out hit, Mathf.Infinity, _surfaceMask))
		{
			return 0f;
		}
		water = hit.collider != null && hit.collider.gameObject.layer == _waterLayer;
		return hit.point.y;
	}
}
