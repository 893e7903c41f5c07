using UnityEngine;

// Drop cargo over an area (this object's CapsuleCollider, a trigger): inside it the airplane gets the drop
// button; the objective is done when the airplane drops its cargo there.
[RequireComponent(typeof(CapsuleCollider))]
public class DropMissionObjective : MissionObjective
{
    // The target on the ground plane: Center, the Radius of the area and the InnerRadius of a perfect drop.
    public class DropZone
    {
        public DropZone(float innerRadius, float radius, Vector2 center)
        {
            InnerRadius = innerRadius;
            Radius = radius;
            Center = center;
        }

        public float InnerRadius { get; private set; }

        public float Radius { get; private set; }

        public Vector2 Center { get; private set; }

        public bool Contains(Vector3 position)
        {
            return Vector2.Distance(new Vector2(position.x, position.z), Center) <= Radius;
        }
    }

    [SerializeField]
    private DropObject _dropObject;

    [SerializeField]
    private int _numberOfObjects = 1;

    [SerializeField]
    private float _dropsInterval = 0.1f;

    [SerializeField]
    private float _tolerance = 0.2f;

    private DropZone _dropZone;

    private bool _inside;

    public int NumberOfObjects { get { return _numberOfObjects; } }

    public float DropsInterval { get { return _dropsInterval; } }

    public override void Activate()
    {
        base.Activate();
        CapsuleCollider area = GetComponent<CapsuleCollider>();
        _dropZone = new DropZone(area.radius * _tolerance, area.radius, new Vector2(area.center.x + transform.position.x, area.center.z + transform.position.z));
    }

    private void OnTriggerEnter(Collider collider)
    {
        if (!Active || _inside || !collider.CompareTag("AirplaneBody"))
        {
            return;
        }

        _inside = true;
        _airplane.EventObjectDropped += ObjectDropped;
        _airplane.EnterDropZone(_dropObject, _dropZone);
    }

    private void OnTriggerStay(Collider collider)
    {
        OnTriggerEnter(collider);
    }

    private void OnTriggerExit(Collider collider)
    {
        if (_inside && collider.CompareTag("AirplaneBody"))
        {
            Leave();
        }
    }

    private void ObjectDropped(DropObject dropObject)
    {
        Leave();
        NotifyCompleted();
    }

    private void Leave()
    {
        _inside = false;
        _airplane.EventObjectDropped -= ObjectDropped;
        _airplane.ExitDropZone();
    }
}
