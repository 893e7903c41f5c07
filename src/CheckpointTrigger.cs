using System;
using UnityEngine;

// A checkpoint of a mission (a trigger collider): passing it with the airplane's body saves the mission there.
// A retry puts the airplane at its AirplaneStart, or, without one, as it was when it passed.
public class CheckpointTrigger : MonoBehaviour
{
    [SerializeField]
    private int _id;

    [SerializeField]
    private AirplaneStart _airplaneStart;

    public Action<CheckpointTrigger> EventEnter;

    public int Id { get { return _id; } }

    public AirplaneStart AirplaneStart { get { return _airplaneStart; } }

    private void OnTriggerEnter(Collider collider)
    {
        if (collider.CompareTag("AirplaneBody") && EventEnter != null)
        {
            EventEnter(this);
        }
    }
}
