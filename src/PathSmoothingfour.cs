/*
 * Samples a Catmull-Rom spline through the waypoint Transforms and draws it as red debug lines.
 * The path is built in Start and rebuilt every frame in Update, so moved waypoints are followed.
 * useCurveFitting only picks between two samplers that evaluate the same cubic and differ only in
 * how they clamp neighbour indices at the ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathSmoothingfour : MonoBehaviour
{
    /// <summary>
    /// Number of steps per segment; it must be positive, because t = j / smoothFactor gives 0/0 at
    /// zero.
    /// </summary>
    public int smoothFactor = 10;
    public List<Transform> waypoints;
    public bool useCurveFitting = true;

    private List<Vector3> smoothedPath;
    void Start()
    {
        smoothedPath = useCurveFitting ? CurveFitting(waypoints, smoothFactor) : SmoothPath(waypoints, smoothFactor);
        DrawPath(smoothedPath);
    }

    private void Update()
    {
        // The path is rebuilt every frame, so waypoint movement shows up in the next frame's
        // lines.
        smoothedPath = useCurveFitting ? CurveFitting(waypoints, smoothFactor) : SmoothPath(waypoints, smoothFactor);
        DrawPath(smoothedPath);
    }

    private List<Vector3> SmoothPath(List<Transform> waypoints, int smoothFactor)
    {
        List<Vector3> waypointPositions = new List<Vector3>();
        foreach (Transform point in waypoints)
        {
            waypointPositions.Add(point.position);
        }

        List<Vector3> smoothedPath = new List<Vector3>();
        // Each pair of consecutive waypoints is one segment, so fewer than two waypoints leave the
        // path empty and nothing is drawn.
        for (int i = 0; i < waypointPositions.Count - 1; i++)
        {
            // j includes smoothFactor, so each segment adds smoothFactor + 1 points, and its last
            // point repeats the next segment's first; 3 waypoints with smoothFactor 10 give 2 × 11
            // = 22 points.
            for (int j = 0; j <= smoothFactor; j++)
            {
                float t = (float)j / smoothFactor;
                Vector3 point = GetCatmullRomPosition(t, waypointPositions, i);
                smoothedPath.Add(point);
            }
        }

        return smoothedPath;
    }

    private Vector3 GetCatmullRomPosition(float t, List<Vector3> points, int i)
    {
        // Neighbour indices are clamped to the list, so the first segment uses p1 as p0 and the
        // last segment uses p2 as p3.
        Vector3 p0 = points[Mathf.Max(i - 1, 0)];
        Vector3 p1 = points[i];
        Vector3 p2 = points[Mathf.Min(i + 1, points.Count - 1)];
        Vector3 p3 = points[Mathf.Min(i + 2, points.Count - 1)];

        // At t = 0 this reduces to p1 and at t = 1 to p2, so the curve passes through every
        // waypoint.
        return 0.5f * ((2f * p1) + (-p0 + p2) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (t * t) +
                        (-p0 + 3f * p1 - 3f * p2 + p3) * (t * t * t));
    }

    private List<Vector3> CurveFitting(List<Transform> waypoints, int smoothFactor)
    {
        List<Vector3> waypointPositions = new List<Vector3>();
        foreach (Transform point in waypoints)
        {
            waypointPositions.Add(point.position);
        }

        List<Vector3> smoothedPath = new List<Vector3>();
        for (int i = 0; i < waypointPositions.Count - 1; i++)
        {
            for (int j = 0; j <= smoothFactor; j++)
            {
                float t = (float)j / smoothFactor;
                Vector3 point = GetPoint(waypointPositions, i, t);
                smoothedPath.Add(point);
            }
        }

        return smoothedPath;
    }

    private Vector3 GetPoint(List<Vector3> points, int i, float t)
    {
        // This is the same end clamping as GetCatmullRomPosition, written as explicit checks; i is
        // at most Count - 2 here.
        Vector3 p0 = (i == 0) ? points[i] : points[i - 1];
        Vector3 p1 = points[i];
        Vector3 p2 = points[i + 1];
        Vector3 p3 = (i == points.Count - 2) ? points[i + 1] : points[i + 2];

        return 0.5f * ((-p0 + 3f * p1 - 3f * p2 + p3) * (t * t * t) +
                        (2f * p0 - 5f * p1 + 4f * p2 - p3) * (t * t) +
                        (-p0 + p2) * t + 2f * p1);
    }


    private void DrawPath(List<Vector3> path)
    {
        for (int i = 0; i < path.Count - 1; i++)
        {
            // Each line stays for one frame, as Update draws a fresh set every frame.
            Debug.DrawLine(path[i], path[i + 1], Color.red, 0);
        }
    }
}
