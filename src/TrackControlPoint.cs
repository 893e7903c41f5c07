/*
 * Per-point data for a Track: a roll Angle, interpolated in degrees, and a speed factor.
 */
using UnityEngine;

public class TrackControlPoint : MonoBehaviour
{
    [SerializeField] private float _angle = 0;
    [SerializeField]
    private float _speedFactor = 1f;

    public float Angle { get { return _angle; } }
    public float SpeedFactor { get { return _speedFactor; } }
}
