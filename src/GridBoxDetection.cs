/*
 * Finds the grid cells that a rectangle rotated about Y covers on the XZ plane and places a
 * gridOBJ copy at each. CalculateGridOccupation rotates and offsets the four footprint corners and
 * scans the index range spanned by their floored positions. It keeps each cell that IsCellOccupied
 * accepts, checking in turn for a box corner inside the cell, a cell corner inside the box, or any
 * crossing edges.
 */
using System.Collections.Generic;
using UnityEngine;

public class GridBoxDetection : MonoBehaviour
{
    public GameObject gridOBJ;
    public Vector3 boxPosition = new Vector3(33.4f, 0, 45.1f); // 长方体中心位置
    public Vector3 boxSize = new Vector3(4.4f, 2.0f, 2.3f); // 长方体的尺寸（长、宽、高）
    public float boxRotation = 22f; // 长方体的旋转角度（绕Y轴）

    public float cellSize = 1;

    void Start()
    {
        // 计算长方体占用的网格列表
        List<Vector2Int> occupiedCells = CalculateGridOccupation(boxPosition, boxSize, boxRotation);

        // 输出结果
        Debug.Log($"The box occupies {occupiedCells.Count} cells.");
        foreach (var cell in occupiedCells)
        {
            Debug.Log($"Occupied cell: {cell}");

            // The marker goes at the cell's lower x and z corner, the index scaled by cellSize.
            Instantiate(gridOBJ, new Vector3(cell.x * cellSize, 0, cell.y * cellSize), Quaternion.Euler(90, 0, 0));
        }
    }

    List<Vector2Int> CalculateGridOccupation(Vector3 position, Vector3 size, float rotation)
    {
        Vector3[] corners = new Vector3[4];
        float halfWidth = size.x / 2f;
        float halfDepth = size.z / 2f;

        Vector3[] localCorners = new Vector3[4]
        {
            new Vector3(-halfWidth, 0, -halfDepth),
            new Vector3(halfWidth, 0, -halfDepth),
            new Vector3(halfWidth, 0, halfDepth),
            new Vector3(-halfWidth, 0, halfDepth),
        };

        Quaternion rotationQuat = Quaternion.Euler(0, rotation, 0);

        for (int i = 0; i < 4; i++)
        {
            // Rotation about Y leaves each corner's y at position.y. With the defaults, local
            // (-2.2, 0, -1.15) turned 22° lands at about (30.93, 0, 44.86).
            corners[i] = position + rotationQuat * localCorners[i];
            Debug.Log($"角点坐标：{corners[i]}");  // 输出每个角点的坐标
        }


        Vector2Int[] gridCorners = new Vector2Int[4];
        for (int i = 0; i < 4; i++)
        {
            // With the defaults the corners floor to (30,44), (35,43), (35,45) and (31,46), so x
            // 30–35 and z 43–46 are scanned.
            gridCorners[i] = new Vector2Int(
                Mathf.FloorToInt(corners[i].x / cellSize),
                Mathf.FloorToInt(corners[i].z / cellSize)
            );
        }

        Vector2Int minCorner = gridCorners[0];
        Vector2Int maxCorner = gridCorners[0];

        foreach (var corner in gridCorners)
        {
            minCorner = Vector2Int.Min(minCorner, corner);
            maxCorner = Vector2Int.Max(maxCorner, corner);
        }

        List<Vector2Int> occupiedCells = new List<Vector2Int>();
        for (int x = minCorner.x; x <= maxCorner.x; x++)
        {
            for (int z = minCorner.y; z <= maxCorner.y; z++)
            {
                if (IsCellOccupied(x, z, corners))
                {
                    occupiedCells.Add(new Vector2Int(x, z));
                }
            }
        }


        return occupiedCells;
    }

    bool IsCellOccupied(int x, int z, Vector3[] boxCorners)
    {
        // cellFarCorner lies one cellSize further on x and z, so the two corners span the cell.
        Vector3 cellCorner = new Vector3(x * cellSize, 0, z * cellSize);
        Vector3 cellFarCorner = cellCorner + new Vector3(cellSize, 0, cellSize);
        Bounds cellBounds = new Bounds((cellCorner + cellFarCorner) / 2, new Vector3(cellSize, 0, cellSize));

        foreach (var corner in boxCorners)
        {
            if (cellBounds.Contains(corner))
                return true;
        }

        if (IsPointInPolygon(new Vector3(cellCorner.x, 0, cellCorner.z), boxCorners) ||
            IsPointInPolygon(new Vector3(cellFarCorner.x, 0, cellCorner.z), boxCorners) ||
            IsPointInPolygon(new Vector3(cellCorner.x, 0, cellFarCorner.z), boxCorners) ||
            IsPointInPolygon(new Vector3(cellFarCorner.x, 0, cellFarCorner.z), boxCorners))
            return true;

        Vector3[] cellPoints = new Vector3[]
        {
            new Vector3(cellCorner.x, 0, cellCorner.z),
            new Vector3(cellFarCorner.x, 0, cellCorner.z),
            new Vector3(cellFarCorner.x, 0, cellFarCorner.z),
            new Vector3(cellCorner.x, 0, cellFarCorner.z),
        };

        if (DoPolygonsIntersect(cellPoints, boxCorners))
            return true;

        return false;
    }

    bool IsPointInPolygon(Vector3 point, Vector3[] polygon)
    {
        bool inside = false;
        int j = polygon.Length - 1;
        for (int i = 0; i < polygon.Length; i++)
        {
            // Crossing-number test along +x: an edge counts when it straddles point.z and its
            // crossing lies right of the point. The z check runs first, so the division never sees
            // equal z values. j trails i, so the closing edge is included.
            if (polygon[i].z > point.z != polygon[j].z > point.z &&
                point.x < (polygon[j].x - polygon[i].x) * (point.z - polygon[i].z) / (polygon[j].z - polygon[i].z) + polygon[i].x)
            {
                inside = !inside;
            }
            j = i;
        }
        return inside;
    }

    bool DoPolygonsIntersect(Vector3[] poly1, Vector3[] poly2)
    {
        for (int i = 0; i < poly1.Length; i++)
        {
            // Modulo wraps the last vertex back to the first, so each polygon's closing edge is
            // tested.
            int nextI = (i + 1) % poly1.Length;
            Vector3 p1 = poly1[i];
            Vector3 q1 = poly1[nextI];

            for (int j = 0; j < poly2.Length; j++)
            {
                int nextJ = (j + 1) % poly2.Length;
                Vector3 p2 = poly2[j];
                Vector3 q2 = poly2[nextJ];

                if (DoLinesIntersect(p1, q1, p2, q2))
                    return true;
            }
        }
        return false;
    }

    bool DoLinesIntersect(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2)
    {
        float o1 = Orientation(p1, q1, p2);
        float o2 = Orientation(p1, q1, q2);
        float o3 = Orientation(p2, q2, p1);
        float o4 = Orientation(p2, q2, q1);

        // Differing orientations on both sides mean the segments properly cross.
        if (o1 != o2 && o3 != o4)
            return true;

        // Collinear cases count only when the third point lies within the other segment's extent.
        if (o1 == 0 && OnSegment(p1, p2, q1)) return true;
        if (o2 == 0 && OnSegment(p1, q2, q1)) return true;
        if (o3 == 0 && OnSegment(p2, p1, q2)) return true;
        if (o4 == 0 && OnSegment(p2, q1, q2)) return true;

        return false;
    }

    float Orientation(Vector3 p, Vector3 q, Vector3 r)
    {
        // This is the sign of the 2D cross product in XZ: 0 means collinear, and 1 and 2 are the
        // two turning directions. It is compared exactly, with no tolerance.
        float val = (q.z - p.z) * (r.x - q.x) - (q.x - p.x) * (r.z - q.z);
        if (val == 0) return 0;
        return (val > 0) ? 1 : 2;
    }

    bool OnSegment(Vector3 p, Vector3 q, Vector3 r)
    {
        // This checks only that q lies in the rectangle spanned by p and r. That means on the
        // segment because callers use it right after finding the three points collinear.
        if (q.x <= Mathf.Max(p.x, r.x) && q.x >= Mathf.Min(p.x, r.x) &&
            q.z <= Mathf.Max(p.z, r.z) && q.z >= Mathf.Min(p.z, r.z))
            return true;

        return false;
    }
}
