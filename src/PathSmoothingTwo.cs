/*
 * Resamples the waypoint Transforms once at start and draws the result as red debug lines lasting
 * 10 seconds. Both modes sample each pair of neighbouring waypoints at t = 0, 1/smoothFactor, ...
 * 1. SmoothPath joins the samples with straight lines and CurveFitting with a Catmull-Rom curve.
 * Either way the output has (count - 1)(smoothFactor + 1) points, with each inner waypoint
 * appearing twice.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathSmoothingTwo : MonoBehaviour
{
    public List<Transform> waypoints; // 路径点
    public int smoothFactor = 10; // 平滑因子
    public bool useCurveFitting = true; // 是否使用曲线拟合
    private List<Vector3> smoothedPath;

    void Start()
    {
        smoothedPath = useCurveFitting ? CurveFitting(waypoints, smoothFactor) : SmoothPath(waypoints, smoothFactor);
        DrawPath(smoothedPath);
    }

    List<Vector3> SmoothPath(List<Transform> waypoints, int smoothFactor)
    {
        List<Vector3> points = new List<Vector3>();
        foreach (var waypoint in waypoints)
        {
            points.Add(waypoint.position);
        }

        List<Vector3> smoothedPoints = new List<Vector3>();

        for (int i = 0; i < points.Count - 1; i++)
        {
            for (int j = 0; j <= smoothFactor; j++)
            {
                float t = (float)j / smoothFactor;
                // Lerp keeps the samples on the straight segment; with smoothFactor 10 they fall
                // at tenths of the way from points[i] to points[i + 1].
                Vector3 point = Vector3.Lerp(points[i], points[i + 1], t);
                smoothedPoints.Add(point);
            }
        }

        return smoothedPoints;
    }

    List<Vector3> CurveFitting(List<Transform> waypoints, int smoothFactor)
    {
        List<Vector3> points = new List<Vector3>();
        foreach (var waypoint in waypoints)
        {
            points.Add(waypoint.position);
        }

        List<Vector3> smoothedPoints = new List<Vector3>();

        for (int i = 0; i < points.Count - 1; i++)
        {
            for (int j = 0; j <= smoothFactor; j++)
            {
                float t = (float)j / smoothFactor;
                Vector3 point = GetPoint(points, i, t);
                smoothedPoints.Add(point);
            }
        }

        return smoothedPoints;
    }

    Vector3 GetPoint(List<Vector3> points, int i, float t)
    {
        // At the path ends the end waypoint is reused as the missing outer control point; the
        // formula gives p1 at t = 0 and p2 at t = 1, so the curve meets every waypoint.
        Vector3 p0 = i == 0 ? points[i] : points[i - 1];
        Vector3 p1 = points[i];
        Vector3 p2 = points[i + 1];
        Vector3 p3 = i == points.Count - 2 ? points[i + 1] : points[i + 2];

        return 0.5f * (
            (-p0 + 3f * p1 - 3f * p2 + p3) * t * t * t +
            (2f * p0 - 5f * p1 + 4f * p2 - p3) * t * t +
            (-p0 + p2) * t +
            2f * p1
        );
    }

    void DrawPath(List<Vector3> path)
    {
        for (int i = 0; i < path.Count - 1; i++)
        {
            Debug.DrawLine(path[i], path[i + 1], Color.red, 10f);
        }
    }
}
