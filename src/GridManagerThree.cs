/*
 * Marks which square cells of a flat XZ grid a rotated rectangular footprint overlaps, then spawns
 * one scaled marker object per marked cell when the scene starts. The footprint's corners are
 * rotated about Y and moved to boxPosition. Their bounding box limits the cells tested, and each
 * candidate cell is checked corner-against-polygon in both directions. Cell (x, z) spans
 * x*cellSize up to (x+1)*cellSize on X and the same on Z. Every helper reads the shared cellSize
 * field, so changing it changes both the test and the marker size.
 */
using UnityEngine;
using System.Collections.Generic;

public class GridManagerThree:MonoBehaviour
{
    public GameObject cellPrefab;



    void Start()
    {
        List<Vector2Int> occupiedCells = CalculateOccupiedCells();

        VisualizeOccupiedCells(occupiedCells);
    }


    public int gridSize = 100;
    public float cellSize = 0.2f;
    public Vector3 boxPosition = new Vector3(33.4f, 0, 45.1f);
    public Vector2 boxSize = new Vector2(4.4f, 2.3f);

    public float boxHeight=2;
    public float boxRotation = 22;


    /// <summary>
    /// Corners are built around the origin first so the Y rotation turns the footprint about its
    /// own centre; only then is boxPosition added, and its Y is ignored.
    /// </summary>
    List<Vector2Int> CalculateOccupiedCells()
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
        int maxGridX = Mathf.FloorToInt(maxX / cellSize);
        int minGridZ = Mathf.FloorToInt(minZ / cellSize);
        int maxGridZ = Mathf.FloorToInt(maxZ / cellSize);

        // 记录占据的栅格单元
        List<Vector2Int> occupiedCells = new List<Vector2Int>();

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

    /// <summary>
    /// Returns true as soon as a cell corner lies inside the footprint or a footprint corner lies
    /// inside the cell, and false when neither happens.
    /// </summary>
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
    /// Even-odd ray test: the straddle check runs first and &amp;&amp; short-circuits, so a.y
    /// always differs from b.y when the division runs and it never divides by zero.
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

    bool IsPointInCell(Vector2 point, int cellX, int cellY)
    {
        float cellMinX = cellX * cellSize;
        float cellMaxX = cellMinX + cellSize;
        float cellMinY = cellY * cellSize;
        float cellMaxY = cellMinY + cellSize;

        // Half-open bounds give a point on a shared border to exactly one cell.
        return point.x >= cellMinX && point.x < cellMaxX && point.y >= cellMinY && point.y < cellMaxY;
    }


    void VisualizeOccupiedCells(List<Vector2Int> occupiedCells)
    {
        foreach (Vector2Int cell in occupiedCells)
        {
            Vector3 position = new Vector3(cell.x * cellSize + cellSize / 2, 0, cell.y * cellSize + cellSize / 2);
            GameObject cellCube = Instantiate(cellPrefab, position, Quaternion.identity);
            cellCube.transform.localScale = new Vector3(cellSize, cellSize, cellSize);
           
        }
    }
}
