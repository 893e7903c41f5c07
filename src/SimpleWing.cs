/*
 * Applies lift, drag and pitching torque for one rectangular wing to the root Rigidbody on every
 * physics step. The airflow at the quarter-chord point combines the body's velocity and rotation,
 * with its spanwise part removed. The angle of attack from that airflow is looked up in the
 * aerofoil's CL, CD and CM curves, and the forces scale with wing area and airspeed squared.
 */
using UnityEngine;

public class SimpleWing : AircraftAttachment {
	
	[SerializeField]
	private Vector2 _wingRect;
	
	[SerializeField]
	private Aerofoil _aerofoil;
	
	
	private float _angleOfAttack;
	private float _wingArea;
	private Rigidbody _parent;
	private ControlSurface _attachedControlSurface;

	private Quaternion _initialRotation;
	
	private readonly float LiftLineChordPosition = 0.25f;

	private float debugLineScale = 1/30.0f;

	void Start () {
		// x is the span and y the chord, as the gizmo outline shows; a 2 by 1.5 wing gives an area
		// of 3.
		_wingArea = _wingRect.x * _wingRect.y;
		_parent = transform.root.gameObject.GetComponent<Rigidbody>();
		this._attachedControlSurface = GetComponent<ControlSurface> ();
		_initialRotation = transform.localRotation;
		// Caps the whole airplane's angular velocity at 1 rad/s.
		_parent.maxAngularVelocity = 1;
	}
	
	void FixedUpdate () {

		if (null != _attachedControlSurface )
		{
			// The rotation is reset first so deflection does not build up across steps; the
			// surface deflection is scaled by 0.3.
			transform.localRotation = _initialRotation;
			transform.Rotate (Vector3.right, _attachedControlSurface.CurrentDeflection*0.3f );
		}

		var liftVector = transform.position + transform.forward*_wingRect.y*LiftLineChordPosition;
		var liftDebugVector = transform.forward;
		var liftDebugVectorLenght = _wingRect.y;
		Debug.DrawLine (liftVector, liftVector + liftDebugVector, Color.blue);

		var wingVelocity = -_parent.velocity;
		Vector3 rdistance = liftVector - _parent.worldCenterOfMass;
		Vector3 angVel = _parent.angularVelocity;
		
		//downwash
		Vector3 wrot = Vector3.Cross(angVel.normalized, rdistance.normalized);
		// Scaling the cross product of unit vectors by both magnitudes gives −(ω×r), so adding it
		// makes the airflow the opposite of the lift point's total velocity.
		wrot = wrot * (-(angVel.magnitude * rdistance.magnitude));
		Debug.DrawLine (liftVector - wrot.normalized,liftVector,Color.magenta);


		wingVelocity = wingVelocity + wrot;
		Debug.DrawLine (liftVector - wingVelocity.normalized,liftVector,Color.grey);
		
		//spanwise flow
		//discard the airflow component on the wing spanwise vector
		var spanwiseFlowDirection = transform.right;
		var leftFactor = Vector3.Dot(spanwiseFlowDirection,wingVelocity);
		spanwiseFlowDirection = spanwiseFlowDirection * leftFactor;
		wingVelocity = wingVelocity - spanwiseFlowDirection;
		Debug.DrawLine (liftVector - wingVelocity.normalized,liftVector,Color.yellow);
		//airflow vector
		Vector3 airflow = wingVelocity.normalized;
		
		// Calculate AoA
		_angleOfAttack = Vector3.Dot(liftDebugVector,-airflow); 
		// Clamping keeps Acos valid if the dot drifts slightly past ±1. In straight flight the
		// airflow is −forward, the dot is 1 and the angle is 0°.
		_angleOfAttack = Mathf.Clamp (_angleOfAttack, -1, 1);
		_angleOfAttack = Mathf.Acos (_angleOfAttack);
		_angleOfAttack = _angleOfAttack*Mathf.Rad2Deg;
		
		float tp = Vector3.Dot(transform.up,airflow);
		// Airflow running against the wing's up axis makes the angle negative. At rest the airflow
		// is zero and the angle is 90°, but zero speed gives no force.
		if (tp < 0)
			_angleOfAttack = -_angleOfAttack;

		// Compute aeroforces for this wing
		float drag = 0f; // total drag
    	float lift = 0f; // total lift

        float liftModifier = 1;
        float dragModifier = 1;

		float coefficientCL = _aerofoil.CL.Evaluate(_angleOfAttack);
		coefficientCL = coefficientCL * liftModifier;
		
		float density = 1.29f;
		float velmagn = wingVelocity.magnitude;
		// 1.29 is the air density; CL 0.5, area 3 and speed 40 give 0.5×3×0.5×1.29×1600 = 1548.
		lift = coefficientCL * _wingArea * 0.5f * density *(velmagn *velmagn);
        float coefficientCD = _aerofoil.CD.Evaluate(_angleOfAttack);
		coefficientCD *= dragModifier;		
		
		drag = 0.5f * coefficientCD * density*(velmagn*velmagn)*_wingArea;
		
		//Get coefficient Cm
		
		float coefficientCm = _aerofoil.CM.Evaluate(_angleOfAttack);

		// Lift is perpendicular to both the span and the airflow.
		var liftComp = Vector3.Cross(transform.right,wingVelocity); // producto cruz

		liftComp.Normalize();
		liftComp *= lift;

		Debug.DrawLine(liftVector, liftVector + liftComp*Time.deltaTime * debugLineScale, Color.green);
		
		var dragComp = airflow;
		
		// Drag acts along the airflow direction.
		dragComp *= drag;
		
		Debug.DrawLine(liftVector, liftVector + dragComp*Time.deltaTime * debugLineScale, Color.red);
		
		//implement CM
		
		var torqueMagnitude = coefficientCm*liftDebugVectorLenght*(0.645f*(wingVelocity.magnitude*wingVelocity.magnitude)) *_wingArea;
		var torqueAxis = Vector3.Cross(liftDebugVector, liftComp.normalized);
		torqueAxis.Normalize();
		torqueAxis *= torqueMagnitude;

		// Aplicamos Rotacion por fuerzas aerodinamicas
		_parent.AddForceAtPosition(liftComp, liftVector, ForceMode.Force);
		_parent.AddForceAtPosition(dragComp, liftVector, ForceMode.Force);
		_parent.AddTorque(torqueAxis, ForceMode.Force);
	}

	void OnDrawGizmos() {

		// Draws the quarter-chord lift line across the span and the wing outline centred on the
		// transform.
		Vector3 start = transform.position + ((transform.forward * _wingRect.y) * LiftLineChordPosition);
		Gizmos.DrawLine(start - transform.right * _wingRect.x * 0.5f, start + transform.right * _wingRect.x * 0.5f);

		Vector3 botl = transform.forward * _wingRect.y * 0.5f - transform.right * _wingRect.x * 0.5f;
		Vector3 topl = transform.forward * _wingRect.y * 0.5f + transform.right * _wingRect.x * 0.5f;
		Vector3 topr = -transform.forward * _wingRect.y * 0.5f + transform.right * _wingRect.x * 0.5f;
		Vector3 botr = -transform.forward * _wingRect.y * 0.5f - transform.right * _wingRect.x * 0.5f;

		Vector3 p1 = transform.position + botl;
		Vector3 p2 = transform.position + topl;
		Vector3 p3 = transform.position + topr;
		Vector3 p4 = transform.position + botr;

		Gizmos.DrawLine(p1, p2);
		Gizmos.DrawLine(p1, p4);
		Gizmos.DrawLine(p3, p2);
		Gizmos.DrawLine(p3, p4);
	}
}
