/*
 * Drives the main camera around the aircraft's root transform. Mouse drags rotate the view, and
 * after a release it waits, then eases back behind the aircraft at its starting pitch. Bank
 * follows the aircraft smoothly, and Shake adds a random offset from two curves keyed on
 * Time.time. LateUpdate builds the view from yaw x, pitch y and bank. ApplyToCamera then moves
 * Camera.main, not this object, and copies this camera's lens settings.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class OrbitCamera1 : AircraftCamera
{
	[SerializeField]
	float 			_restoreCameraTime = 2.0f;

	[SerializeField]
	float 			_targetYOffset = 2;

	public float 	distance = 15;
	public float 	xSpeed = 1f;
	public float 	ySpeed = 1f;
	public float 	yMinLimit = -20;
	public float 	yMaxLimit = 80;
	public float 	distanceMin = 15;
	public float 	distanceMax = 20;

	AnimationCurve	_shakeAnimX;
	AnimationCurve	_shakeAnimY;
	bool			_shakeActive;
	bool			_shakeLoop;
	Vector3			_shakeOffset;

	float			_intensity;
	float			_force;
	float			_density;

	Vector3 		delta;
	Vector3			MouseStart;
	bool			FirstClick;
	
	Transform 		target;
	
	float 			x = 0.0f;
	float 			y = 0.0f;
	
	float 			_currentBank;
	
	Vector2 		originalAngles;
	float 			_restoreCameraDelayTime;
	float 			_restoreCameraCurrentTime;

	bool 			ClickUI = false;
	
	AnimationCurve 	_restoreCurve;

	private void OnEnable()
	{
		// The local angles give the starting yaw and pitch. The pitch is kept in originalAngles as
		// the restore target.
		Vector3 angles = transform.localEulerAngles;
		x = angles.y;
		y = angles.x;

		target = transform.root;

		originalAngles = new Vector2(x,y);
		// Rises from 0 to 1 over curve times 0 to 2.
		_restoreCurve = AnimationCurve.EaseInOut(0.0f, 0.0f, 2.0f, 1.0f);

		_currentBank = transform.localEulerAngles.z;
	}
	
	private void ApplyToCamera(Vector3 position, Quaternion rotation)
	{
		Camera.main.transform.position = position;
		Camera.main.transform.rotation = rotation;
		// The same offset is used both as a rotation in degrees and as a local translation.
		Camera.main.transform.Rotate(_shakeOffset);
		Camera.main.transform.Translate(_shakeOffset);
		
		Camera.main.fieldOfView = gameObject.camera.fieldOfView;
		Camera.main.nearClipPlane = gameObject.camera.nearClipPlane;
		Camera.main.farClipPlane = gameObject.camera.farClipPlane;
	}
		
	void LateUpdate ()
	{
		if( target == null ) {
			return; 
		}
		
		if(Input.GetMouseButton(0)) {
			if (FirstClick) {				
				// A press that starts on an NGUI UI element is flagged, and its drag is ignored
				// until release.
				if(UICamera.Raycast(new Vector3(Input.mousePosition.x,Input.mousePosition.y))) {
					ClickUI = true;
				}
				
				MouseStart = Input.mousePosition;
				FirstClick = false;
				delta = Vector3.zero;
			}
			else {			
				if(ClickUI == false) {
					_restoreCameraDelayTime = 0.0f;
					_restoreCameraCurrentTime = 0.0f;
				
					// Measured from where the press began, not from the last frame, so holding
					// still away from that point keeps turning the view.
					delta = Input.mousePosition - MouseStart;				
				}
			}
		}
		else
		{
			ClickUI = false;
			FirstClick = true;
			delta = Vector3.zero;
		}
		
						
		// Yaw speed scales with distance. A 10 pixel offset at distance 15 adds 3 degrees per
		// frame.
		x += delta.x * xSpeed * distance * 0.02f;
		
		y -= delta.y * ySpeed * 0.02f;
		y = ClampAngle(y, yMinLimit, yMaxLimit);
		
		Vector3 angles = target.transform.rotation.eulerAngles;
		
		// Restoring skips frames where GameTime.DeltaTime is not positive. The curve time advances
		// 0.1 per game second, so the factor reaches 1 after 20 seconds, and each step lerps a
		// share of the remaining gap.
		if(FirstClick || ClickUI) {
			// go to default position
			if(GameTime.DeltaTime > 0.0f) {
				_restoreCameraDelayTime += GameTime.DeltaTime;
				if( _restoreCameraDelayTime > _restoreCameraTime) {
					float factor = _restoreCurve.Evaluate (_restoreCameraCurrentTime += GameTime.DeltaTime * 0.1f);
					// apply angle					
					x = Mathf.LerpAngle (x, angles.y, factor);
					y = Mathf.LerpAngle (y, originalAngles.y, factor);
				}
			}			
		}
		
		// Eases bank toward the aircraft's bank by 3 times the game delta per frame, taking the
		// shorter way round 360.
		_currentBank = Mathf.LerpAngle(_currentBank, angles.z, GameTime.DeltaTime * 3);
		Quaternion bankRotation = Quaternion.Euler(y, x, _currentBank);
		
		
		distance = Mathf.Clamp (distance, distanceMin, distanceMax);
		// Places the camera behind the rotated view at the given distance, around a point
		// _targetYOffset above the target.
		Vector3 position = bankRotation * Vector3.back * distance + target.position + Vector3.up * _targetYOffset;

		UpdateShake ();		
						
		ApplyToCamera (position, bankRotation);
	}
	
	public override void Reset()
	{
		// Snaps straight to the default view without easing. It reads target, which OnEnable sets.
		_restoreCameraDelayTime = 0.0f;
		_restoreCameraCurrentTime = 0.0f;
		
		ClickUI = false;
		FirstClick = false;
		delta = Vector3.zero;
		
		Vector3 angles = target.transform.rotation.eulerAngles;
		x = angles.y;
		y = originalAngles.y;
		_currentBank = angles.z;
		
		Quaternion rotation = Quaternion.Euler(y, x, _currentBank);
		
		distance = Mathf.Clamp (distance, distanceMin, distanceMax);
		Vector3 position = rotation * Vector3.back * distance + target.position + Vector3.up * _targetYOffset;

		ApplyToCamera (position, rotation);
	}
	
	/// <summary>
	/// Wraps only once by 360 before clamping. 370 becomes 10, while 730 stays above 360 and clamps
	/// to max.
	/// </summary>
	public static float ClampAngle (float angle, float min, float max)
	{
		if (angle < -360)
		{
			angle += 360;
		}
		if (angle > 360)
		{
			angle -= 360;
		}
		return Mathf.Clamp(angle, min, max);
	}
	
	
	void UpdateShake()
	{
		if (_shakeActive) {
		
			_shakeOffset.x = _shakeAnimX.Evaluate (Time.time);
			_shakeOffset.y = _shakeAnimY.Evaluate (Time.time);
			// The shake ends only once Time.time passes the last key of both curves. A looping
			// shake then builds a new random one.
			if (Time.time > _shakeAnimX[_shakeAnimX.length - 1].time) {
				if (Time.time > _shakeAnimY[_shakeAnimY.length - 1].time) {
					_shakeActive = false;
					_shakeOffset = Vector3.zero;

					if (_shakeLoop) {
						Shake(_intensity, _force, _density, true);
					}
				}
			}
		}
	}
	
	public override void StopShake ()
	{
		_shakeLoop = false;
	}
	
	public override void Shake (float intensity, float force, float density, bool loop = false)
	{
		_shakeLoop = loop;
		
		_intensity = intensity;
		_force = force;
		_density = density;

		_shakeAnimX = new AnimationCurve();
		_shakeAnimY = new AnimationCurve();

		// Keys start and end at 0, with density random points of radius up to force, spaced
		// intensity seconds apart. Intensity 0.05 and density 4 give a 0.25 second shake.
		float t = Time.time;
		_shakeAnimX.AddKey (t, 0);
		_shakeAnimY.AddKey (t, 0);

		// A fractional density rounds up, so 2.5 adds three points.
		for (int i = 0; i < density; i++) {
			t += intensity;
			Vector2 circle = Random.insideUnitCircle * force;

			_shakeAnimX.AddKey (t, circle.x);
			_shakeAnimY.AddKey (t, circle.y);
		}

		t += intensity;

		_shakeAnimX.AddKey (t, 0);
		_shakeAnimY.AddKey (t, 0);

		_shakeActive = true;
	}
}
