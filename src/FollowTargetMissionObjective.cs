using UnityEngine;

// Follow a target (an airplane flying its track) for the objective's time. LevelController keeps the distance
// with a FollowAirplaneTracker built from these values; the objective is done when the time has run out.
public class FollowTargetMissionObjective : MissionObjective
{
    [SerializeField]
    private Transform _target;

    [SerializeField]
    private float _minDistance = 50f;

    [SerializeField]
    private float _maxDistance = 300f;

    [SerializeField]
    private float _toleranceNear = 40f;

    [SerializeField]
    private float _toleranceFar = 400f;

    public Transform Target { get { return _target; } }

    public float MinDistance { get { return _minDistance; } }

    public float MaxDistance { get { return _maxDistance; } }

    public float ToleranceNear { get { return _toleranceNear; } }

    public float ToleranceFar { get { return _toleranceFar; } }

    public override bool IsProgressMission { get { return true; } }

    public override float GetProgress()
    {
        return Active ? Mathf.Clamp01(1f - RemaningTime / _time) : base.GetProgress();
    }

    protected override void TimeOut()
    {
        NotifyCompleted();
    }
}
