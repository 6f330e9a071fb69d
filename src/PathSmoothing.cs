/*
 * Turns the waypoint Transforms into a Catmull-Rom curve once at start and draws it as red debug
 * lines that stay for 100 seconds. Each segment between neighbouring waypoints is sampled
 * smoothFactor + 1 times. So 4 waypoints with smoothFactor 10 give 3 x 11 = 33 points, and each
 * inner waypoint appears twice.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathSmoothing : MonoBehaviour
{
    public List<Transform> waypoints; // 路径点
    public int smoothFactor = 10; // 平滑因子
    private List<Vector3> smoothedPath;

    void Start()
    {
        smoothedPath = SmoothPath(waypoints, smoothFactor);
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
                Vector3 point = GetPoint(points, i, t);
                smoothedPoints.Add(point);
            }
        }

        return smoothedPoints;
    }

    Vector3 GetPoint(List<Vector3> points, int i, float t)
    {
        // The first and last segments repeat their end waypoint as the missing outer control
        // point; at t = 0 the formula gives p1 and at t = 1 it gives p2, so the curve passes
        // through every waypoint.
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
            Debug.DrawLine(path[i], path[i + 1], Color.red, 100f);
        }
    }
}
