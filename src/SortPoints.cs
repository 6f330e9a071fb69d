/*
 * Sorts a fixed set of XZ points by their angle around the points' centroid at startup and logs
 * them in that order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SortPoints : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // 示例点集
        List<Vector3> points = new List<Vector3>
        {
            new Vector3(5.71f,0,13.43f),//前1
            new Vector3(1.76f,0,10.03f),
            new Vector3(3.59f,0,10.71f),
            new Vector3(4.56f,0,11.96f),
            new Vector3(5.99f,0,17.75f),
            new Vector3(5.99f,0,15.22f),
            new Vector3(-0.35f,0,10.03f),
            new Vector3(-2.23f,0,10.03f),
            new Vector3(5.99f,0,19.82f)//前2
        };

        // 计算中心点坐标
        Vector3 centroid = CalculateCentroid(points);

        // 排序点
        List<Vector3> sortedPoints = SortPointsClockwise(points, centroid);

        // 输出排序结果
        foreach (Vector3 point in sortedPoints)
        {
            // Logs the points in ascending angle order.
            Debug.Log(point);
        }
    }

    Vector3 CalculateCentroid(List<Vector3> points)
    {
        Vector3 centroid = Vector3.zero;
        foreach (Vector3 point in points)
        {
            centroid += point;
        }
        // Plain average of the points; an empty list would give 0/0, i.e. NaN components.
        return centroid / points.Count;
    }

    List<Vector3> SortPointsClockwise(List<Vector3> points, Vector3 centroid)
    {
        // Atan2 measures from +X toward +Z in (-π, π], so the order starts just past -X and sweeps
        // through -Z, +X and +Z. Example: the centroid is about (3.45, 13.22); (-2.23, 10.03) lies
        // at dx ≈ -5.68, dz ≈ -3.19, about -151°, so it sorts first.
        return points
            .OrderBy(point => Mathf.Atan2(point.z - centroid.z, point.x - centroid.x))
            .ToList();
    }

}
