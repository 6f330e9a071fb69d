/*
 * Finds the grid cells whose centre falls inside a rectangle rotated about Y and places a
 * cellPrefab at each. CalculateOccupiedCells rotates and offsets the four corners and floors their
 * extremes to a candidate range of cell indices. It keeps each candidate that IsCellOccupied
 * accepts through a crossing-number test on the cell centre.
 */
using System.Collections.Generic;
using UnityEngine;

public class GridManagerNew : MonoBehaviour
{
    public int gridSize = 100; // 网格大小（如100x100）
    public float cellSize = 1f; // 单格大小（单位：米）

    // 长方体的参数
    public Vector3 boxPosition = new Vector3(33.4f, 0, 45.1f); // 长方体中心位置
    public Vector2 boxSize = new Vector2(4.4f, 2.3f); // 长方体的2.3米宽4.4米长度
    public float boxHeight = 2f; // 长方体的高度
    public float boxRotation = 22f; // 长方体的旋转角度（绕Y轴）

    public GameObject cellPrefab; // 用于可视化的Cube预制件

    void Start()
    {
        List<Vector2Int> occupiedCells = CalculateOccupiedCells();
        VisualizeOccupiedCells(occupiedCells);
    }

    List<Vector2Int> CalculateOccupiedCells()
    {
        float halfWidth = boxSize.x / 2f;
        float halfLength = boxSize.y / 2f;

        // 计算长方体4个角的位置（不计高度）
        Vector2[] corners = new Vector2[4];
        // Corners are listed in order round the rectangle, which the edge loop in IsCellOccupied
        // relies on.
        corners[0] = new Vector2(-halfWidth, -halfLength);
        corners[1] = new Vector2(-halfWidth, halfLength);
        corners[2] = new Vector2(halfWidth, halfLength);
        corners[3] = new Vector2(halfWidth, -halfLength);

        // 根据旋转角度调整长方体的角点
        Quaternion rotation = Quaternion.Euler(0, boxRotation, 0); // 绕Y轴旋转

        // 旋转并平移每个角点
        for (int i = 0; i < corners.Length; i++)
        {
            Vector3 rotatedCorner = new Vector3(corners[i].x, 0, corners[i].y); // 2D点转换为3D
            rotatedCorner = rotation * rotatedCorner; // 应用旋转
            corners[i] = new Vector2(rotatedCorner.x + boxPosition.x, rotatedCorner.z + boxPosition.z); // 转换回2D并平移
        }

        // 计算包围长方体的边界
        float minX = Mathf.Min(corners[0].x, corners[1].x, corners[2].x, corners[3].x);
        float maxX = Mathf.Max(corners[0].x, corners[1].x, corners[2].x, corners[3].x);
        float minZ = Mathf.Min(corners[0].y, corners[1].y, corners[2].y, corners[3].y);
        float maxZ = Mathf.Max(corners[0].y, corners[1].y, corners[2].y, corners[3].y);

        // 转换为单元格的坐标
        int minXCell = Mathf.FloorToInt(minX / cellSize);
        // With the defaults the candidates are x 30–35 and z 43–46, 24 cells before filtering.
        int maxXCell = Mathf.FloorToInt(maxX / cellSize);
        int minZCell = Mathf.FloorToInt(minZ / cellSize);
        int maxZCell = Mathf.FloorToInt(maxZ / cellSize);

        List<Vector2Int> occupiedCells = new List<Vector2Int>();

        // 遍历包围长方体的每个网格单元格
        for (int x = minXCell; x <= maxXCell; x++)
        {
            for (int z = minZCell; z <= maxZCell; z++)
            {
                if (IsCellOccupied(x, z, corners))
                {
                    occupiedCells.Add(new Vector2Int(x, z));
                }
            }
        }

        return occupiedCells;
    }

    // 判断单元格是否被长方体占据
    bool IsCellOccupied(int x, int y, Vector2[] corners)
    {
        // 获取当前单元格的中心点
        Vector2 cellCenter = new Vector2(x * cellSize + cellSize / 2, y * cellSize + cellSize / 2);

        // 判断单元格与长方体的重叠情况
        // 平面坐标检查（利用X和Z坐标来判断2D平面相交）
        int crossings = 0;

        // 长方体的每一条边与单元格的中心点进行判断
        for (int i = 0; i < corners.Length; i++)
        {
            // A cell the rectangle only partly covers is kept only if its centre is inside.
            Vector2 vertex1 = corners[i];
            // Modulo wraps to corner 0, so the closing edge is tested.
            Vector2 vertex2 = corners[(i + 1) % corners.Length]; // 获取下一个顶点

            // 使用射线算法判断点是否在多边形内
            if ((vertex1.y > cellCenter.y) != (vertex2.y > cellCenter.y) && // 边缘判断
                (cellCenter.x < (vertex2.x - vertex1.x) * (cellCenter.y - vertex1.y) / (vertex2.y - vertex1.y) + vertex1.x))
            {
                // crossings counts edges that straddle the centre's z and cross to its right.
                // The z test runs first, so the division never meets equal z values. For cell
                // (30,44), centre (30.5,44.5) lies left of the leftmost corner at 30.93, so two
                // edges are crossed and the even count rejects it.
                crossings++;
            }
        }

        // 如果交点数量为奇数，则该单元格与长方体重叠
        return crossings % 2 == 1;
    }

    void VisualizeOccupiedCells(List<Vector2Int> occupiedCells)
    {
        foreach (var cell in occupiedCells)
        {
            // The marker goes at the same centre the test used.
            Vector3 position = new Vector3(cell.x * cellSize + cellSize / 2, 0, cell.y * cellSize + cellSize / 2);
            Instantiate(cellPrefab, position, Quaternion.identity);
        }
    }
}
