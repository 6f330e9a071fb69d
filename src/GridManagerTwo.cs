/*
 * Finds the cells of a flat XZ grid that a rotated rectangular footprint overlaps and spawns a
 * cube marker, sized to one cell, at the centre of each when the scene starts. The footprint,
 * rotation and cell size are passed into CalculateOccupiedCells as arguments. IsCellOccupied,
 * IsPointInCell and the marker code read the cellSize field instead, and Start passes that field,
 * so both agree. Candidates come from the rotated footprint's bounding box and are kept when a
 * corner of one shape lies inside the other.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class GridManagerTwo : MonoBehaviour
{
    // 每个栅格单元的大小（如0.1m）
    public float cellSize = 1f;
    public GameObject cellPrefab;

    // 物体的三维长方体参数
    public Vector3 boxPosition = new Vector3(33.4f, 0, 45.1f);
    public Vector2 boxSize = new Vector2(4.4f, 2.3f);
    public float boxRotation=22;


    void Start()
    {
        List<Vector2Int> occupiedCells = CalculateOccupiedCells(cellSize, boxPosition, boxSize, boxRotation);
        VisualizeOccupiedCells(occupiedCells);
    }

    /// <summary>
    /// The Vector2 boxSize field converts to this Vector3 parameter with z set to 0; only x
    /// (length) and y (width) are read.
    /// </summary>
    List<Vector2Int> CalculateOccupiedCells(float cellSize, Vector3 boxPosition, Vector3 boxSize, float boxRotation)
    {
        // 计算长方体底部的四个角点在平面上的坐标
        float halfLength = boxSize.x / 2f;
        float halfWidth = boxSize.y / 2f;

        Vector2[] corners = new Vector2[4];
        corners[0] = new Vector2(-halfLength, -halfWidth);
        corners[1] = new Vector2(-halfLength, halfWidth);
        corners[2] = new Vector2(halfLength, halfWidth);
        corners[3] = new Vector2(halfLength, -halfWidth);

        // 绕Y轴旋转长方体
        Quaternion rotation = Quaternion.Euler(0, boxRotation, 0);
        // Each corner is rotated about the origin, so the footprint turns around its own centre,
        // before boxPosition's x and z are added.
        for (int i = 0; i < corners.Length; i++)
        {
            Vector3 rotatedCorner = new Vector3(corners[i].x, 0, corners[i].y);
            rotatedCorner = rotation * rotatedCorner;
            corners[i] = new Vector2(rotatedCorner.x + boxPosition.x, rotatedCorner.z + boxPosition.z);
        }

        // 找到长方体底部的最小和最大坐标
        float minX = Mathf.Min(corners[0].x, corners[1].x, corners[2].x, corners[3].x);
        float maxX = Mathf.Max(corners[0].x, corners[1].x, corners[2].x, corners[3].x);
        float minZ = Mathf.Min(corners[0].y, corners[1].y, corners[2].y, corners[3].y);
        float maxZ = Mathf.Max(corners[0].y, corners[1].y, corners[2].y, corners[3].y);

        // 计算长方体底部在栅格中的范围
        int minGridX = Mathf.FloorToInt(minX / cellSize);
        // With the default cellSize of 1, a coordinate of 35.6 floors to cell 35, which spans 35
        // to 36; flooring rather than truncating keeps negative coordinates in the cell below
        // zero.
        int maxGridX = Mathf.FloorToInt(maxX / cellSize);
        int minGridZ = Mathf.FloorToInt(minZ / cellSize);
        int maxGridZ = Mathf.FloorToInt(maxZ / cellSize);

        // 记录占据的栅格单元
        List<Vector2Int> occupiedCells = new List<Vector2Int>();

        // Cells of the bounding box that lie outside the rotated footprint are tested too and
        // dropped by IsCellOccupied.
        for (int x = minGridX; x <= maxGridX; x++)
        {
            for (int z = minGridZ; z <= maxGridZ; z++)
            {
                if (IsCellOccupied(x, z, corners))
                {
                    occupiedCells.Add(new Vector2Int(x, z));
                }
            }
        }

        return occupiedCells;
    }

    bool IsCellOccupied(int x, int y, Vector2[] corners)
    {
        // 创建栅格单元的四个角点
        Vector2[] cellCorners = new Vector2[4];
        cellCorners[0] = new Vector2(x * cellSize, y * cellSize);
        cellCorners[1] = new Vector2(x * cellSize, (y + 1) * cellSize);
        cellCorners[2] = new Vector2((x + 1) * cellSize, (y + 1) * cellSize);
        cellCorners[3] = new Vector2((x + 1) * cellSize, y * cellSize);

       

        for (int i = 0; i < cellCorners.Length; i++)
        {
            if (IsPointInPolygon(cellCorners[i], corners))
                return true;
        }

       

        for (int i = 0; i < corners.Length; i++)
        {
            if (IsPointInCell(corners[i], x, y))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Even-odd ray cast: an edge counts when it straddles the point's horizontal line and crosses
    /// it to the right; the straddle test, evaluated first, rules out a zero b.y - a.y.
    /// </summary>
    bool IsPointInPolygon(Vector2 point, Vector2[] polygon)
    {
        int crossings = 0;
        for (int i = 0; i < polygon.Length; i++)
        {
            Vector2 a = polygon[i];
            Vector2 b = polygon[(i + 1) % polygon.Length];

            if (((a.y > point.y) != (b.y > point.y)) &&
                (point.x < (b.x - a.x) * (point.y - a.y) / (b.y - a.y) + a.x))
            {
                crossings++;
            }
        }

        return (crossings % 2 == 1);
    }

    /// <summary>
    /// Closed bounds mean a footprint corner lying exactly on a shared cell border marks both
    /// neighbouring cells.
    /// </summary>
    bool IsPointInCell(Vector2 point, int cellX, int cellY)
    {
        float cellMinX = cellX * cellSize;
        float cellMaxX = (cellX + 1) * cellSize;
        float cellMinY = cellY * cellSize;
        float cellMaxY = (cellY + 1) * cellSize;

        return point.x >= cellMinX && point.x <= cellMaxX && point.y >= cellMinY && point.y <= cellMaxY;
    }


    void VisualizeOccupiedCells(List<Vector2Int> occupiedCells)
    {
        foreach (Vector2Int cell in occupiedCells)
        {
            // Markers sit at the cell centre on y = 0: cell (33, 45) with cellSize 1 lands at
            // (33.5, 0, 45.5).
            Vector3 position = new Vector3(cell.x * cellSize + cellSize / 2, 0, cell.y * cellSize + cellSize / 2);
            GameObject cellCube = Instantiate(cellPrefab, position, Quaternion.identity);
            cellCube.transform.localScale = new Vector3(cellSize, cellSize, cellSize);
        }
    }
}
