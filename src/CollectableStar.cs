using System;
using UnityEngine;

// A bonus star of a mission (a trigger collider): the airplane's body collects it by flying through it.
public class CollectableStar : MonoBehaviour
{
    public Action<CollectableStar> EventCollected;

    private void OnTriggerEnter(Collider collider)
    {
        if (!collider.CompareTag("AirplaneBody"))
        {
            return;
        }

        gameObject.SetActive(false);
        if (EventCollected != null)
        {
            EventCollected(this);
        }
    }
}
