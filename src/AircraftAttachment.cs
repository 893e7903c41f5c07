using UnityEngine;

/// Base of the parts fixed to an aircraft that act on its root Rigidbody (wings).
public class AircraftAttachment : MonoBehaviour
{
}
