using System;
using System.Collections.Generic;
using UnityEngine;

// The scene's checkpoints. In a mission the airplane passes CheckpointTriggers (OnEnterCheckpoint) and a retry
// restores the last one passed. With Auto Restore (free flight) it saves the airplane every few seconds of
// level flight instead, and a retry restores the last save.
public class CheckpointController : MonoBehaviour
{
    [SerializeField]
    private bool _autoRestore;

    [SerializeField]
    private float _autoSaveInterval = 5f;

    [SerializeField]
    private float _autoSaveMinAltitude = 30f;

    public event Action OnEnterCheckpoint;

    private readonly List<CheckpointTrigger> _passed = new List<CheckpointTrigger>();

    private readonly Dictionary<CheckpointTrigger, AirplaneSnapshot> _snapshots = new Dictionary<CheckpointTrigger, AirplaneSnapshot>();

    private AirplaneSnapshot _autoSnapshot;

    private float _autoSaveTime;

    private Airplane _airplane;

    public void Init(Airplane airplane)
    {
        _airplane = airplane;
        _passed.Clear();
        _snapshots.Clear();
        _autoSnapshot = null;
        foreach (CheckpointTrigger trigger in FindObjectsOfType<CheckpointTrigger>())
        {
            trigger.EventEnter -= Entered;
            if (!_autoRestore)
            {
                trigger.EventEnter += Entered;
            }
        }
    }

    public bool HasCheckpoint()
    {
        return _autoRestore ? _autoSnapshot != null : _passed.Count > 0;
    }

    // Restores the last checkpoint passed, or the one stepsBack before it.
    public CheckpointTrigger RestoreLastCheckPoint(int stepsBack)
    {
        if (_passed.Count == 0)
        {
            return null;
        }

        CheckpointTrigger checkpoint = _passed[Mathf.Max(0, _passed.Count - 1 - stepsBack)];
        _airplane.RestoreSnapshot(checkpoint.AirplaneStart != null ? checkpoint.AirplaneStart.AirplaneSnapshot : _snapshots[checkpoint]);
        return checkpoint;
    }

    // Restores the last automatic save; no checkpoint object is involved.
    public CheckpointTrigger AutoRestore()
    {
        if (_autoSnapshot != null)
        {
            _airplane.RestoreSnapshot(_autoSnapshot);
            _autoSaveTime = 0f;
        }

        return null;
    }

    private void Entered(CheckpointTrigger checkpoint)
    {
        if (_passed.Contains(checkpoint) || _airplane == null || _airplane.GetCurrentState() == Airplane.State.Crashed)
        {
            return;
        }

        _passed.Add(checkpoint);
        _snapshots[checkpoint] = _airplane.TakeSnapshot();
        if (OnEnterCheckpoint != null)
        {
            OnEnterCheckpoint();
        }
    }

    private void Update()
    {
        if (!_autoRestore || _airplane == null || (_autoSaveTime += GameTime.DeltaTime) < _autoSaveInterval)
        {
            return;
        }

        if (_airplane.GetCurrentState() == Airplane.State.Flying && _airplane.GetRelativeAltitude() > _autoSaveMinAltitude && _airplane.transform.forward.y > -0.2f)
        {
            _autoSnapshot = _airplane.TakeSnapshot();
            _autoSaveTime = 0f;
        }
    }
}
