/*
 * On start, merges the inspector list of 2-D points into clusters no wider than mergeDistance and
 * logs each result. MergePoints is greedy: each point not yet merged seeds a cluster of all later
 * unmerged points within mergeDistance of that seed, and the cluster's average is emitted. Results
 * keep the order of their seeds, and an empty list gives an empty result. With 0.5, the points
 * (0,0), (0.3,0) and (0.9,0) give (0.15,0) and (0.9,0).
 */
using System.Collections.Generic;
using UnityEngine;


public class MergeClosePoints : MonoBehaviour
{
    public float mergeDistance = 0.5f;
    public List<Vector2> points;
    void Start()
    {
        List<Vector2> mergedPoints = MergePoints(points, mergeDistance);
        foreach (var point in mergedPoints)
        {
            Debug.Log($"{point}");
        }
    }
    List<Vector2> MergePoints(List<Vector2> points, float mergeDistance)
    {
        List<Vector2> mergedPoints = new List<Vector2>();
        bool[] merged = new bool[points.Count];

        for (int i = 0; i < points.Count; i++)
        {
            if (merged[i]) continue;

            List<Vector2> cluster = new List<Vector2>();
            cluster.Add(points[i]);

            for (int j = i + 1; j < points.Count; j++)
            {
                // Distance is measured from the seed, not from the cluster's centroid, so clusters
                // do not chain: (0,0), (0.4,0) and (0.8,0) give (0.2,0) and (0.8,0).
                if (!merged[j] && Vector2.Distance(points[i], points[j]) <= mergeDistance)
                {
                    cluster.Add(points[j]);
                    merged[j] = true;
                }
            }

            // 计算簇中的平均值作为合并后的点
            Vector2 mergedPoint = Vector2.zero;
            foreach (var p in cluster)
            {
                mergedPoint += p;
            }
            mergedPoint /= cluster.Count;

            mergedPoints.Add(mergedPoint);
            merged[i] = true;
        }

        return mergedPoints;
    }
}
