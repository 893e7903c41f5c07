/*
 * Trigger volume that raises EnterAreaEvent or ExitAreaEvent with itself and the other object when
 * an airplane-body collider crosses it. Activate and Deactivate show or hide its visual, and Awake
 * hides it, so an area starts hidden until activated.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(CapsuleCollider))]
public class MissionArea : MonoBehaviour
{
    /// <summary>
    /// Raycast mask with layers 2, 5 and 8 excluded; RescueArea uses it to find ground.
    /// </summary>
    public static readonly int CollisionMask = ~(1 << 2 | 1 << 5 | 1 << 8);

    [SerializeField]
    private GameObject _visual;

    [SerializeField]
    private string _situationDescription;

    public Action<MissionArea, GameObject> EnterAreaEvent;
    public Action<MissionArea, GameObject> ExitAreaEvent;

    private readonly string AirplanecolliderTag = "AirplaneBody";

    public string SituationDescription
    {
        get
        {
            // The stored value is a localization key, resolved again on each read.
            return Localization.Get(_situationDescription);
        }
    }

    private void Awake()
    {
        Deactivate();
    }

    private void OnTriggerEnter(Collider collider)
    {
        if (collider.tag != AirplanecolliderTag)
        {
            return;
        }

        if (EnterAreaEvent != null)
        {
            EnterAreaEvent(this, collider.gameObject);
        }
    }

    private void OnTriggerExit(Collider collider)
    {
        if (collider.tag != AirplanecolliderTag)
        {
            return;
        }

        if (ExitAreaEvent != null)
        {
            ExitAreaEvent(this, collider.gameObject);
        }
    }

    public virtual void Activate()
    {
        _visual.SetActive(true);
    }

    public virtual void Deactivate()
    {
        _visual.SetActive(false);
    }
}
