/*
 * Builds a Catmull-Rom path through the TrackControlPoint children of this object and draws it in
 * the editor. Awake collects the control points and their transforms and creates the node sequence
 * from Interpolate.NewCatmullRom, which GetPath turns into an array on request. OnDrawGizmos
 * collects the control points again on each draw. It draws the points as spheres and the path as
 * lines, plus two side lines offset along a right vector that is rolled by the control point
 * Angle, interpolated between neighbours. The _helper transform is moved and rotated to compute
 * those right vectors.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class Track : MonoBehaviour
{
    /// <summary>
    /// Number of interpolated nodes inserted between consecutive control points. AngleForPoint
    /// assumes that each interval spans this count plus one path nodes.
    /// </summary>
    [SerializeField]
    private int _betweenNodeCount;
    [SerializeField]
    private Transform _helper;
    [SerializeField]
    private float _controlPointGizmoSize = 10f;
    [SerializeField]
    private float _trackLaneGizmoSize = 2f;

    /// <summary>
    /// GetPath calls ToArray on every call, so each caller gets its own array.
    /// </summary>
    private IEnumerable<Vector3> nodes;
    private Transform[] _controlPointsTransform;
    private TrackControlPoint[] _controlPoints;

    public float ControlPointGizmoSize { get { return _controlPointGizmoSize; } }

    void Awake()
    {
        UpdateControlPoints(ref _controlPoints, ref _controlPointsTransform);
        nodes = Interpolate.NewCatmullRom(_controlPointsTransform, _betweenNodeCount, false);
    }

    public Vector3[] GetPath()
    {
        // Rebuilds the sequence if GetPath runs before Awake.
        if (nodes == null)
        {
            nodes = Interpolate.NewCatmullRom(_controlPointsTransform, _betweenNodeCount, false);
        }

        return nodes.ToArray();
    }

    public TrackControlPoint[] ControlPoints { get { return _controlPoints; } }
    public int BetweenNodeCount { get { return _betweenNodeCount; } }

    private Transform[] ToTransFormList(TrackControlPoint[] controlPoints)
    {
        Transform[] list = new Transform[controlPoints.Length];
        for (int i = 0; i < controlPoints.Length; i++)
        {
            list[i] = controlPoints[i].transform;
        }

        return list;
    }

    public bool UpdateControlPoints(ref TrackControlPoint[] controlPoints, ref Transform[] controlPointsTransform)
    {
        // GetComponentsInChildren returns components in hierarchy order, and that order sets the
        // path order. The result also includes a TrackControlPoint on this object itself.
        controlPoints = GetComponentsInChildren<TrackControlPoint>();
        if (controlPoints == null || controlPoints.Length == 0)
        {
            // An empty result still overwrites controlPoints, while controlPointsTransform keeps
            // its previous value.
            return false;
        }

        controlPointsTransform = ToTransFormList(controlPoints);
        
        return true;
    }

    /// <summary>
    /// Maps a path node index back to its interval. With _betweenNodeCount 3, each interval spans 4
    /// nodes, so index 6 gives interval 1 and t 0.5, which lerps between control points 1 and 2.
    /// Indices at or past the last control point return 0.
    /// </summary>
    private float AngleForPoint(TrackControlPoint[] controlPoints, float pathIndex)
    {
        float angle = 0f;
        int betweenPointsCount = _betweenNodeCount + 1;

        int intervalIndex = Mathf.FloorToInt(pathIndex / betweenPointsCount);
        float t = (pathIndex % betweenPointsCount) / betweenPointsCount;

        if (intervalIndex < controlPoints.Length - 1)
        {
            angle = Mathf.LerpAngle(controlPoints[intervalIndex].Angle, controlPoints[intervalIndex + 1].Angle, t);
        }

        return angle;
    }

    /// <summary>
    /// Points _helper along forward with world up, rolls it by zAngle degrees around its own
    /// forward axis, and returns its right axis. Without a helper, the unrolled world right is
    /// returned.
    /// </summary>
    private Vector3 GetRightVector(Vector3 forward, float zAngle)
    {
        if (_helper != null)
        {
            _helper.LookAt(_helper.position + forward, Vector3.up);
            _helper.Rotate(0f, 0f, zAngle);

            return _helper.right;
        }

        return Vector3.right;
        
    }
    
    public void OnDrawGizmos()
    {
        TrackControlPoint[] controlPoints = null;
        Transform[] controlPointsTransform = null;
        
        if (!UpdateControlPoints(ref controlPoints, ref controlPointsTransform))
            return;

        Gizmos.color = Color.blue;

        for (int index = 0; index < controlPointsTransform.Length; index++)
        {
            Gizmos.DrawSphere(controlPointsTransform[index].position, _controlPointGizmoSize);
        }

        var nodesList = Interpolate.NewCatmullRom(controlPointsTransform, _betweenNodeCount, false);

        Vector3[] nodesArray = nodesList.ToArray();
        Gizmos.color = Color.white;
        for (int i = 0; i < nodesArray.Length - 1; i++)
        {
            var p1 = nodesArray[i];
            var p2 = nodesArray[i + 1];
            Gizmos.DrawLine(p1, p2);

            float p1Angle = AngleForPoint(controlPoints, i);
            float p2Angle = AngleForPoint(controlPoints, i + 1);

            Vector3 forwardVector = p2 - p1;

            Vector3 nextVector = forwardVector;

            // When a following segment exists, its direction is used for p2 so the side lines bend
            // with the path. Near the end, the current segment's direction is reused.
            if (i < nodesArray.Length - 1 - 2)
            {
                nextVector = nodesArray[i + 2] - nodesArray[i + 1];
            }

            Vector3 p1Right = GetRightVector(forwardVector, p1Angle) * _trackLaneGizmoSize;
            Vector3 p2Right = GetRightVector(nextVector, p2Angle) * _trackLaneGizmoSize;

            // Each segment draws both side edges plus crossbars at its start. The last segment
            // also draws crossbars at its end.
            Gizmos.DrawLine(p1 + p1Right, p2 + p2Right);
            Gizmos.DrawLine(p1, p1 + p1Right);

            Gizmos.DrawLine(p1 - p1Right, p2 - p2Right);
            Gizmos.DrawLine(p1, p1 - p1Right);

            if (i == nodesArray.Length - 2) //last 2 nodes
            {
                Gizmos.DrawLine(p2, p2 + p2Right);
                Gizmos.DrawLine(p2, p2 - p2Right);
            }
        }
    }
}
