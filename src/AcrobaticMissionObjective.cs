/*
 * Completes a mission objective when a collider carrying the resolved tag crosses this object's
 * trigger in the configured phase (enter, stay or exit), provided the inherited _airplane is set
 * and in one of the listed states. Awake fixes the tag before any trigger callback runs, and all
 * three Unity trigger callbacks funnel into CheckCompleted. In angle mode it first raises
 * EventPointsGained with a score based on how closely the airplane's z rotation matches this
 * object's. Then it calls NotifyCompleted, after which the Completed gate stops any further
 * scoring.
 */
using System;
using UnityEngine;

public class AcrobaticMissionObjective : MissionObjective
{
    public enum TriggerState
    {
        Enter,
        Stay,
        Exit
    }

    [SerializeField]
    private Airplane.State[] _airplaneStates;

    [SerializeField]
    private TriggerState _triggerState = TriggerState.Enter;

    [SerializeField]
    private string _colliderTag;

    [SerializeField]
    private string _airplaneTag;

    [SerializeField]
    private bool _isAngle;

    [SerializeField]
    private float _maxDelta;

    public Action<float> EventPointsGained;

    private string _tag;

    private readonly string AirplanecolliderTag = "AirplaneBody";

    public override void Activate()
    {
        base.Activate();
    }

    private void Awake()
    {
        // An empty or null _colliderTag falls back to the airplane body tag, so CompareTag never
        // gets an empty tag.
        _tag = !string.IsNullOrEmpty(_colliderTag) ? _colliderTag : AirplanecolliderTag;
    }

    private void OnTriggerEnter(Collider collider)
    {
        CheckCompleted(TriggerState.Enter, collider);
    }

    private void OnTriggerExit(Collider collider)
    {
        CheckCompleted(TriggerState.Exit, collider);
    }

    private void OnTriggerStay(Collider collider)
    {
        CheckCompleted(TriggerState.Stay, collider);
    }

    private void CheckCompleted(TriggerState triggerState, Collider collider)
    {
        // Stay fires every physics step while overlapping, so this gate keeps completion and
        // points from repeating once Completed is set.
        if (!Active || Completed || !collider.CompareTag(_tag))
        {
            return;
        }

        if (_airplane != null && triggerState == _triggerState && AirplaneStateValid(_airplane))
        {
            if (_isAngle)
            {
                // Clamping caps the error at _maxDelta so points never go negative; e.g. _maxDelta
                // 10 and an angle of -4 give delta 4 and 50 * (10 - 4) = 300 points, while 25
                // degrees gives 0.
                float delta = Mathf.Min(_maxDelta, Mathf.Abs(CheckAngle()));

                float points = 50 * (_maxDelta - delta);

                if (EventPointsGained != null)
                {
                    EventPointsGained(points);
                }
            }

            NotifyCompleted();
        }
    }

    private float CheckAngle()
    {
        float objAngle, airAngle;

        objAngle = this.transform.eulerAngles.z;
        airAngle = _airplane.transform.eulerAngles.z;

        // DeltaAngle returns the signed shortest difference in degrees, so 350 against 10 gives 20
        // rather than 340.
        return Mathf.DeltaAngle(objAngle, airAngle);
    }

    private bool AirplaneStateValid(Airplane airplane)
    {
        // An empty array makes this false for every state, so the objective can then never
        // complete.
        Airplane.State[] states = _airplaneStates;

        foreach (Airplane.State state in states)
        {
            if (state == airplane.GetCurrentState())
            {
                return true;
            }
        }

        return false;
    }
}
