/*
 * Breaks an object into pieces when it is enabled, and puts the pieces back when it is pooled or
 * restored. On enable it saves each child rigidbody's local pose, gives it a randomized impulse
 * force and torque, and detaches it. An optional particle effect is also detached, laid flat just
 * above the ground and restarted. RestoreBodies undoes this: it reparents each piece, restores its
 * saved pose, reactivates it and then deactivates this object. PoolReset cancels pending invokes
 * before restoring.
 */
using UnityEngine;
using Framework;

public class Exploder : MonoBehaviour, Framework.GameObjectPool.IPoolable
{
    [SerializeField]
	private Vector3 _explosionDirection;
    [SerializeField]
	private Vector3 _directionRandomness;
    [SerializeField]
	private float _duration;
    [SerializeField]
	private Vector3 _rotationRandomness;
    [Range(0.0f, 1.0f), SerializeField]
	private float _showChance;
    [SerializeField]
	private bool _toFollowAirplaneDirection;
    [SerializeField]
	private Rigidbody _planeBody;
    private Rigidbody[] _bodies;
    private Vector3[] _bodiesInitialPosition;
    private Quaternion[] _bodiesInitialRotation;
    private GameObjectPool _pool;

    void OnEnable()
    {
        Rigidbody parentBody = transform.parent.rigidbody;
        _bodies = GetComponentsInChildren<Rigidbody>();
        // One extra slot is kept so the effect transform's pose uses the last index; with 4 bodies
        // the length is 5 and the effect pose is at index 4.
        _bodiesInitialPosition = new Vector3[_bodies.Length + 1];
        _bodiesInitialRotation = new Quaternion[_bodies.Length + 1];
        for (int index = 0; index < _bodies.Length; index++)
        {
            _bodiesInitialPosition[index] = _bodies[index].transform.localPosition;
            _bodiesInitialRotation[index] = _bodies[index].transform.localRotation;
            // In follow mode each piece takes the parent's velocity and is detached, and the
            // show-chance roll is skipped, so every piece is kept.
            if (_toFollowAirplaneDirection)
            {
                _bodies[index].velocity = parentBody.velocity;
                _bodies[index].transform.parent = null;
            }
            // Random.value lies in [0,1], so with _showChance 0.3 about 70% of pieces are hidden;
            // hidden pieces stay parented.
            if (!_toFollowAirplaneDirection && Random.value > _showChance)
            {
                _bodies[index].gameObject.SetActive(false);
            }
            else
            {
                Rigidbody body = _bodies[index];
                Vector3 velocityRandomness;
                if (_toFollowAirplaneDirection)
                {
                    // The ±0.1 jitter is small next to the plane's velocity, so each axis factor
                    // mostly follows the plane.
                    velocityRandomness = new Vector3(Random.Range(-0.1f, 0.1f) + _planeBody.velocity.x, Random.Range(-0.1f, 0.1f) + _planeBody.velocity.y, Random.Range(-0.1f, 0.1f) + _planeBody.velocity.z);
                }
                else
                {
                    velocityRandomness = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
                }
                // The random factors are scaled per axis; for example factors (1,-0.5,0),
                // _directionRandomness (2,2,2) and _explosionDirection (0,5,0) give (2,4,0) in
                // local space, which TransformDirection turns into world space.
                Vector3 baseDirection = _explosionDirection + new Vector3(velocityRandomness.x * _directionRandomness.x, velocityRandomness.y * _directionRandomness.y, velocityRandomness.z * _directionRandomness.z);
                body.AddForce(transform.TransformDirection(baseDirection), ForceMode.Impulse);
                Vector3 rotationDirection;
                if (_toFollowAirplaneDirection)
                {
                    rotationDirection = new Vector3(Random.Range(-0.1f, 0.1f) + _planeBody.angularVelocity.x, Random.Range(-0.1f, 0.1f) + _planeBody.angularVelocity.y, Random.Range(-0.1f, 0.1f) + _planeBody.angularVelocity.z);
                }
                else
                {
                    rotationDirection = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
                }
                body.AddTorque(new Vector3(rotationDirection.x * _rotationRandomness.x, rotationDirection.y * _rotationRandomness.y, rotationDirection.z * _rotationRandomness.z), ForceMode.Impulse);
                // Detached pieces move freely; RestoreBodies reparents them.
                body.transform.parent = null;
            }
        }
        if (_effectTransform)
        {
            _bodiesInitialPosition[_bodiesInitialPosition.Length - 1] = _effectTransform.localPosition;
            _bodiesInitialRotation[_bodiesInitialRotation.Length - 1] = _effectTransform.localRotation;
            _effectTransform.parent = null;
            // World x and z are kept, height becomes 0.01, and the effect is tilted -90 degrees
            // about x.
            _effectTransform.eulerAngles = new Vector3(-90.0f, 0.0f, 0.0f);
            _effectTransform.position = new Vector3(_effectTransform.position.x, 0.01f, _effectTransform.position.z);
            // Clear, Stop and Play, each applied to child systems too, restart the particles from
            // empty.
            _effectTransform.GetComponent<ParticleSystem>().Clear(true);
            _effectTransform.GetComponent<ParticleSystem>().Stop(true);
            _effectTransform.GetComponent<ParticleSystem>().Play(true);
        }
    }

    public void RestoreBodies()
    {
        // Nothing has been captured until OnEnable has run.
        if (_bodies == null)
            return;
        for (int b = 0; b < _bodies.Length; b++)
        {
            Rigidbody body = _bodies[b];
            body.velocity = Vector3.zero;
            // Each piece is reparented before its saved local pose is applied, so the pose is
            // relative to this object.
            body.transform.parent = transform;
            body.transform.localPosition = _bodiesInitialPosition[b];
            body.transform.localRotation = _bodiesInitialRotation[b];
            body.gameObject.SetActive(true);
        }
        if (_effectTransform)
        {
            _effectTransform.parent = transform;
            _effectTransform.localPosition = _bodiesInitialPosition[_bodiesInitialPosition.Length - 1];
            _effectTransform.localRotation = _bodiesInitialRotation[_bodiesInitialRotation.Length - 1];
        }
        // Deactivating ends the cycle; the next enable saves the poses and explodes the pieces
        // again.
        gameObject.SetActive(false);
    }

    private Framework.IUnityObjectManager ObjectManager
    {
        // Falls back to the default manager when no pool has been assigned.
        get { return _pool ?? UnityObjectManager.Default; }
    }

    public void PoolReset(GameObject original)
    {
        if (_bodies == null)
            return;
        // Stops any pending Invoke calls on this behaviour before the pieces are restored.
        CancelInvoke();
        RestoreBodies();
    }

    public Framework.GameObjectPool Pool
    {
        set { _pool = value; }
    }

    [SerializeField]
	private Transform _effectTransform;
}
