using UnityEngine;

// Keeps the airplane at a distance from a target it must follow: between MinDistance and MaxDistance is Good,
// nearer or farther is a warning, and beyond the tolerances (in metres) the objective fails.
public class FollowAirplaneTracker
{
    public enum State
    {
        Good,
        TooClose,
        TooFar,
        Fail
    }

    private readonly Transform _airplane;
    private readonly Transform _target;
    private readonly float _minDistance;
    private readonly float _maxDistance;
    private readonly float _toleranceNear;
    private readonly float _toleranceFar;

    public FollowAirplaneTracker(Transform airplane, Transform target, float minDistance, float maxDistance, float toleranceNear, float toleranceFar)
    {
        _airplane = airplane;
        _target = target;
        _minDistance = minDistance;
        _maxDistance = maxDistance;
        _toleranceNear = toleranceNear;
        _toleranceFar = toleranceFar;
    }

    public State Calculate(out float distance)
    {
        distance = Vector3.Distance(_airplane.position, _target.position);
        if (distance < _minDistance - _toleranceNear || distance > _maxDistance + _toleranceFar)
        {
            return State.Fail;
        }

        if (distance < _minDistance)
        {
            return State.TooClose;
        }

        return distance > _maxDistance ? State.TooFar : State.Good;
    }

    public Vector3 GetTargetPosition()
    {
        return _target.position;
    }
}
