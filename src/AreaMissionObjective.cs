using UnityEngine;

// Reach an area (a checkpoint ring, a waypoint): done when the airplane's body ("AirplaneBody") is inside this
// object's trigger collider while the objective is active.
public class AreaMissionObjective : MissionObjective
{
    private void OnTriggerEnter(Collider collider)
    {
        OnTriggerStay(collider);
    }

    private void OnTriggerStay(Collider collider)
    {
        if (Active && collider.CompareTag("AirplaneBody"))
        {
            NotifyCompleted();
        }
    }
}
