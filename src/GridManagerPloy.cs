/*
 * Collects the grid cells touched by each inspector-defined polygon and places a cellPrefab,
 * scaled to cellSize, on every one. For each PolygonData, CalculateOccupiedCells floors the vertex
 * extremes to a range of cell indices. It keeps a cell when IsCellOccupied finds one of the cell's
 * corners inside the polygon, one of the polygon's vertices inside the cell, or a polygon edge
 * crossing a cell side. Results from all polygons go into one list with repeats kept, so a cell
 * covered by two polygons gets two markers.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Serializable so the vertex lists can be edited in the inspector; each vertex's y stands for
/// world z.
/// </summary>
[System.Serializable]
public class PolygonData
{
    public List<Vector2> vertices;
    public PolygonData(List<Vector2> vertices)
    {
        this.vertices = vertices;
    }
}

public class GridManagerPloy : MonoBehaviour
{
    public float cellSize = 0.5f; // 单格大小
    public List<PolygonData> polygons; // 多边形数据
    public GameObject cellPrefab; // 可视化的预制件

    void Start()
    {
        UpdateOccupiedCells();
    }

    void UpdateOccupiedCells()
    {
        List<Vector2Int> OccupiedCells = new List<Vector2Int> ();
        
        foreach (PolygonData polygon in polygons)
        {
            OccupiedCells.AddRange(CalculateOccupiedCells(polygon));
        }

        VisualizeOccupiedCells(OccupiedCells);
    }

    List<Vector2Int> CalculateOccupiedCells(PolygonData polygon)
    {
        List<Vector2> vertices = polygon.vertices;

        // 找到多边形边界
        float minX = Mathf.Min(vertices.ConvertAll(v => v.x).ToArray());
        float maxX = Mathf.Max(vertices.ConvertAll(v => v.x).ToArray());
        float minZ = Mathf.Min(vertices.ConvertAll(v => v.y).ToArray());
        float maxZ = Mathf.Max(vertices.ConvertAll(v => v.y).ToArray());

        int minXCell = Mathf.FloorToInt(minX / cellSize);
        // With cellSize 0.5, a vertex at x 1.0 floors to index 2, the cell covering 1.0 up to 1.5.
        int maxXCell = Mathf.FloorToInt(maxX / cellSize);
        int minZCell = Mathf.FloorToInt(minZ / cellSize);
        int maxZCell = Mathf.FloorToInt(maxZ / cellSize);

        List<Vector2Int> occupiedCells = new List<Vector2Int>();

        for (int x = minXCell; x <= maxXCell; x++)
        {
            for (int z = minZCell; z <= maxZCell; z++)
            {
                // 判断单元格是否被多边形占据
                if (IsCellOccupied(x, z, vertices))
                {
                    occupiedCells.Add(new Vector2Int(x, z));
                }
            }
        }

        return occupiedCells;
    }

    // 判断单元格是否被多边形占据
    bool IsCellOccupied(int x, int y, List<Vector2> polygonVertices)
    {
        // 计算单元格的四个顶点
        Vector2[] cellVertices = new Vector2[4];
        // Corners go round the cell in order, from (x, y)·cellSize to (x+1, y+1)·cellSize.
        cellVertices[0] = new Vector2(x * cellSize, y * cellSize);
        cellVertices[1] = new Vector2(x * cellSize, (y + 1) * cellSize);
        cellVertices[2] = new Vector2((x + 1) * cellSize, (y + 1) * cellSize);
        cellVertices[3] = new Vector2((x + 1) * cellSize, y * cellSize);

        // 检查单元格的每个顶点是否在多边形内部
        for (int i = 0; i < cellVertices.Length; i++)
        {
            if (IsPointInPolygon(cellVertices[i], polygonVertices))
            {
                return true; // 如果任意一个顶点在多边形内部，单元格被占据
            }
        }

        // 更严格的判断：检查多边形的顶点是否落在单元格内
        for (int i = 0; i < polygonVertices.Count; i++)
        {
            Vector2 polyVertex = polygonVertices[i];
            if (IsPointInCell(polyVertex, x, y))
            {
                return true; // 如果多边形的顶点落在了单元格内，单元格被占据
            }
        }

        for (int i = 0; i < polygonVertices.Count; i++)
        {
            for (int j = 0; j < cellVertices.Length; j++)
            {
                if (DoEdgesCross(polygonVertices[i], polygonVertices[(i + 1) % polygonVertices.Count], cellVertices[j], cellVertices[(j + 1) % cellVertices.Length]))
                {
                    return true;
                }
            }
        }

        return false; // 否则单元格没有被多边形占据
    }

    bool DoEdgesCross(Vector2 p1, Vector2 q1, Vector2 p2, Vector2 q2)
    {
        return Side(p1, q1, p2) * Side(p1, q1, q2) < 0 && Side(p2, q2, p1) * Side(p2, q2, q1) < 0;
    }

    float Side(Vector2 a, Vector2 b, Vector2 c)
    {
        return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
    }

    // 检查点是否在多边形内部（射线法）
    bool IsPointInPolygon(Vector2 point, List<Vector2> polygon)
    {
        int crossings = 0;

        for (int i = 0; i < polygon.Count; i++)
        {
            Vector2 v1 = polygon[i];
            Vector2 v2 = polygon[(i + 1) % polygon.Count];

            // The y check runs first, so the division never sees an edge with equal y values. The
            // ray goes toward +x, and an odd count means inside.
            if ((v1.y > point.y) != (v2.y > point.y) &&
                point.x < (v2.x - v1.x) * (point.y - v1.y) / (v2.y - v1.y) + v1.x)
            {
                crossings++;
            }
        }

        return crossings % 2 == 1;
    }

    // 判断多边形顶点是否在单元格内
    bool IsPointInCell(Vector2 point, int cellX, int cellY)
    {
        float minX = cellX * cellSize;
        float maxX = minX + cellSize;
        float minZ = cellY * cellSize;
        float maxZ = minZ + cellSize;

        // The upper sides are open, so a vertex on a line shared by two cells counts only for the
        // higher cell, matching the floored index range.
        return (point.x >= minX && point.x < maxX && point.y >= minZ && point.y < maxZ);
    }

    void VisualizeOccupiedCells(List<Vector2Int> occupiedCells)
    {
        foreach (var cell in occupiedCells)
        {
            Vector3 position = new Vector3(cell.x * cellSize + cellSize / 2, 0, cell.y * cellSize + cellSize / 2);
            GameObject cellObject = Instantiate(cellPrefab, position, Quaternion.identity);
            cellObject.transform.localScale = new Vector3(cellSize, cellSize, cellSize);
        }
    }
}
