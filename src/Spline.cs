/*
 * Turns the control points into a dense Catmull-Rom polyline and answers position and direction
 * queries along it by arc length. Generate must run first. It fills path with each node's
 * position, segment length and running length, fills normals, and sets totalLength and pathCount.
 * Until then pathCount is 0 and every query returns its fallback. Each query multiplies a 0 to 1
 * factor by totalLength, walks the nodes to the first one past that distance and interpolates
 * within that segment.
 */
using UnityEngine;
using System.Collections.Generic;

public class Spline : MonoBehaviour
{
    [HideInInspector]
    public List<SplineNode> path = new List<SplineNode>();

    [HideInInspector]
    public List<Vector3> normals = new List<Vector3>();

    public List<Vector3> points;

    private IEnumerable<Vector3> spline;

    private int pathCount;

    private static readonly Vector3 zero = Vector3.zero;

    public float totalLength;


    public Vector3 GetPosition(float normalizedFactor)
    {


        float findD = normalizedFactor * totalLength;


        for (int i = 1; i < pathCount; i++)
        {
            if (path[i].distance > findD || i == pathCount - 1)
            {
                // For example, nodes at 0, 2 and 5 with factor 0.6 give findD 3, node 2 and t = (3
                // - 2) / 3, a third of the way along. Lerp clamps t, so factors past 1 stop at the
                // end.
                float t = (findD - path[i - 1].distance) / path[i].distanceRel;

                return Vector3.Lerp(path[i - 1].position, path[i].position, t);

            }
        }

        return zero;

    }

    public Vector3 GetNormal(float normalizedFactor)
    {

        float findD = normalizedFactor * totalLength;

        for (int i = 1; i < pathCount; i++)
        {
            if (path[i].distance > findD || i == pathCount - 1)
            {
                float t = (findD - path[i - 1].distance) / path[i].distanceRel;

                return Vector3.Slerp(normals[i - 1], normals[i], t);
            }
        }
        return zero;
    }

    public int GetPoint(float normalizedFactor)
    {
        float findD = normalizedFactor * totalLength;

        for (int i = 1; i < pathCount; i++)
        {
            if (path[i].distance > findD || i == pathCount - 1)
            {
                return i;
            }
        }
        return 1;
    }

    public void GetPositionNormal(float normalizedFactor, out Vector3 pos, out Vector3 nor, int startIdx = 1)
    {
        float findD = normalizedFactor * totalLength;

        // startIdx lets a caller skip earlier segments, but it must not be past the segment that
        // holds findD.
        for (int i = startIdx; i < pathCount; i++)
        {
            if (path[i].distance > findD || i == pathCount - 1)
            {
                float t = (findD - path[i - 1].distance) / path[i].distanceRel;

                pos = Vector3.Lerp(path[i - 1].position, path[i].position, t);
                nor = Vector3.Lerp(normals[i - 1], normals[i], t);

                return;
            }

        }
        pos = Vector3.zero;
        nor = Vector3.up;
    }

    public float GetDistanceAtX(float x)
    {
        for (int i = 1; i < pathCount; i++)
        {
            SplineNode p = path[i];
            if (p.position.x > x)
            {
                // Returns the running length at the first node right of x, without interpolating,
                // or 0 when there is none.
                return path[i].distance;
            }
        }

        return 0.0f;
    }

    public void Generate()
    {
        spline =  Interpolate.NewCatmullRom( points.ToArray(), 8, false);

        path.Clear();
        normals.Clear();

        Vector3 lastPoint = points[0];
        foreach (Vector3 p in spline)
        {
            SplineNode s = new SplineNode();
            s.position = p;

            s.distanceRel = (p - lastPoint).magnitude;

            // distance is the sum of distanceRel up to this node. The first node's distanceRel is
            // measured from points[0].
            s.distance = path.Count == 0 ? s.distanceRel : path[path.Count - 1].distance + s.distanceRel;

            path.Add(s);
            normals.Add(Vector3.zero);

            lastPoint = p;
        }

        for (int i = 0; i < path.Count - 1; i++)
        {
            normals[i] += (path[i + 1].position - path[i].position).normalized;
            // normals hold directions along the path. Each node sums the unit directions of its
            // segments, and inner nodes are halved below. The last node is replaced by its
            // segment's direction, and the first node keeps its single one.
            normals[i + 1] += (path[i + 1].position - path[i].position).normalized;
        }
        normals[path.Count - 1] = (path[path.Count - 1].position - path[path.Count - 2].position).normalized;

        for (int i = 1; i < path.Count - 1; ++i)
        {
            normals[i] = normals[i] / 2.0f;
        }
        totalLength = path[path.Count - 1].distance;
        pathCount = path.Count;
    }
}
