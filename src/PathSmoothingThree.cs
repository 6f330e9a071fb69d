/*
 * Builds a path from the waypoint Transforms once at start and draws it as red debug lines lasting
 * 10 seconds. When useCurveFitting is set, it builds a Catmull-Rom curve sampled smoothFactor + 1
 * times per segment that passes through every waypoint. Otherwise each waypoint is replaced by a
 * Gaussian-weighted average of its neighbours, keeping the point count.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathSmoothingThree : MonoBehaviour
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

        // The window spans smoothFactor points, and sigma is a fifth of it.
        int numPoints = smoothFactor;
        float sigma = 0.2f * numPoints; // 高斯核标准差

        float[] kernel = GenerateGaussianKernel(numPoints, sigma);

        List<Vector3> smoothedPoints = new List<Vector3>();

        for (int i = 0; i < points.Count; i++)
        {
            Vector3 smoothedPoint = Vector3.zero;
            float totalWeight = 0f;

            for (int k = 0; k < numPoints; k++)
            {
                // The window is centred on i; near the ends out-of-range neighbours are skipped
                // and dividing by totalWeight renormalises the remaining weights.
                int j = i + k - numPoints / 2;
                if (j >= 0 && j < points.Count)
                {
                    smoothedPoint += points[j] * kernel[k];
                    totalWeight += kernel[k];
                }
            }

            smoothedPoints.Add(smoothedPoint / totalWeight);
        }

        return smoothedPoints;
    }

    /// <summary>
    /// Weights follow exp(-0.5 ((i - mid) / sigma)^2) and are scaled to sum to 1: size 3 with sigma
    /// 1 gives 0.607, 1, 0.607, which normalise to about 0.274, 0.452, 0.274.
    /// </summary>
    float[] GenerateGaussianKernel(int size, float sigma)
    {
        float[] kernel = new float[size];
        float sum = 0;
        int mid = size / 2;

        for (int i = 0; i < size; i++)
        {
            kernel[i] = Mathf.Exp(-0.5f * Mathf.Pow((i - mid) / sigma, 2));
            sum += kernel[i];
        }

        for (int i = 0; i < size; i++)
        {
            kernel[i] /= sum;
        }

        return kernel;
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
        // Missing outer control points at the path ends are filled by repeating the end waypoint;
        // t = 0 yields p1 and t = 1 yields p2.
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
