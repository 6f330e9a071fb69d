/*
 * Builds a square lattice of points on the XZ plane, joins every ordered pair of distinct points
 * into a segment costed by straight-line distance, and keeps the cheapest segment. Start runs the
 * three steps in that order, each consuming the list the previous one filled. OnDrawGizmos draws
 * the points as red spheres and the chosen segment in blue.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class LatticePlanner : MonoBehaviour
{
    public float xRange = 10f; // 栅格范围 X
    public float yRange = 10f; // 栅格范围 Y
    public int resolution = 10; // 栅格分辨率

    private List<Vector3> latticePoints; // 栅格顶点
    private List<PathSegment> paths; // 路径段
    private PathSegment optimalPath; // 最优路径

    void Start()
    {
        GenerateLatticePoints();
        ConnectLatticePoints();
        SelectOptimalPath();
    }

    void GenerateLatticePoints()
    {
        latticePoints = new List<Vector3>();
        // With the defaults the step is 1 on both axes, giving 11 x 11 = 121 points.
        for (float x = 0; x <= xRange; x += xRange / resolution)
        {
            for (float y = 0; y <= yRange; y += yRange / resolution)
            {
                latticePoints.Add(new Vector3(x, 0, y));
            }
        }
        Debug.Log("Lattice points generated: " + latticePoints.Count);
    }

    void ConnectLatticePoints()
    {
        paths = new List<PathSegment>();
        // Both directions are stored, so n points give n(n - 1) segments: 121 points give 14,520.
        foreach (var start in latticePoints)
        {
            foreach (var end in latticePoints)
            {
                if (start != end)
                {
                    float cost = Vector3.Distance(start, end); // 简单代价函数
                    paths.Add(new PathSegment(start, end, cost));
                }
            }
        }
        Debug.Log("Paths generated: " + paths.Count);
    }

    void SelectOptimalPath()
    {
        // OrderBy is stable, so among equal costs the earliest generated segment wins; First
        // throws if no segments exist.
        optimalPath = paths.OrderBy(p => p.cost).First();
        Debug.Log("Optimal path: " + optimalPath.start + " to " + optimalPath.end);
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        if (latticePoints != null)
        {
            foreach (var point in latticePoints)
            {
                Gizmos.DrawSphere(point, 0.1f);
            }
        }

        Gizmos.color = Color.blue;
        if (optimalPath.cost > 0)
        {
            Gizmos.DrawLine(optimalPath.start, optimalPath.end);
        }
    }

    struct PathSegment
    {
        public Vector3 start;
        public Vector3 end;
        public float cost;

        public PathSegment(Vector3 start, Vector3 end, float cost)
        {
            this.start = start;
            this.end = end;
            this.cost = cost;
        }
    }
}
