/*
 * Init stores the airplane and hides the visual, and Activate starts the clock at _time and shows
 * the visual. NotifyCompleted switches Active off and Completed on before it raises
 * EventCompleted. Update counts RemaningTime down in game time, but only while the objective is
 * active and timed. An engine-fail objective needs Init before it completes, because completing it
 * calls the stored airplane.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// One step of a mission. MissionController activates the objectives one after another; a subclass decides when
// the airplane has done it and calls NotifyCompleted. A timed objective (Time > 0) times out when its clock runs out.
public class MissionObjective : MonoBehaviour
{
    [SerializeField]
    private string _description;

    [SerializeField]
    private List<RadioMsg> _radioMessages = new List<RadioMsg>();

    [SerializeField]
    protected float _time;

    [SerializeField]
    private bool _engineFail;

    [SerializeField]
    private GameObject _visual;

    [SerializeField]
    private MissionRadar.ItemShape _radarShape = MissionRadar.ItemShape.Circle;

    public Action<MissionObjective> EventCompleted;

    public Action<MissionObjective> EventTimeOut;

    protected Airplane _airplane;

    public int Number { get; set; }

    public bool Active { get; private set; }

    public bool Completed { get; private set; }

    public float RemaningTime { get; set; }

    public string Description { get { return Localization.Get(_description); } }

    public List<RadioMsg> RadioMessages { get { return _radioMessages; } }

    public bool IsTimedObjective { get { return _time > 0f; } }

    // The engine fails once this objective is done.
    public bool IsEngineFail { get { return _engineFail; } }

    public MissionRadar.ItemShape RadarShape { get { return _radarShape; } }

    public virtual bool IsProgressMission { get { return false; } }

    public virtual float GetProgress()
    {
        return Completed ? 1f : 0f;
    }

    public virtual void Init(Airplane airplane)
    {
        _airplane = airplane;
        SetVisual(false);
    }

    public virtual void Activate()
    {
        Active = true;
        RemaningTime = _time;
        SetVisual(true);
    }

    protected void NotifyCompleted()
    {
        // Calls made before Activate or after completion are ignored, and Completed is never
        // cleared, so EventCompleted fires at most once per objective.
        if (!Active || Completed)
        {
            return;
        }

        Active = false;
        Completed = true;
        SetVisual(false);
        // The engines stop before listeners are told, so completion handlers already see them off.
        if (_engineFail)
        {
            _airplane.StopEngines();
        }

        if (EventCompleted != null)
        {
            EventCompleted(this);
        }
    }

    /// <summary>
    /// Only the event is raised, and the objective stays Active and not Completed, so listeners or
    /// an override decide the outcome.
    /// </summary>
    protected virtual void TimeOut()
    {
        if (EventTimeOut != null)
        {
            EventTimeOut(this);
        }
    }

    private void SetVisual(bool visible)
    {
        if (_visual != null)
        {
            _visual.SetActive(visible);
        }
    }

    private void Update()
    {
        // The decrement sits inside the condition, so it runs only while time remains. For
        // example, 0.01 s left and a 0.02 s frame gives -0.01, which is clamped to 0, and the
        // RemaningTime > 0 test then stops TimeOut from firing again on later frames.
        if (Active && IsTimedObjective && RemaningTime > 0f && (RemaningTime -= GameTime.DeltaTime) <= 0f)
        {
            RemaningTime = 0f;
            TimeOut();
        }
    }
}
