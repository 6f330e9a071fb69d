/*
 * Marks every grid cell under the axis-aligned bounds of a rectangle rotated about Y and places a
 * cellPrefab at each cell's centre. CalculateOccupiedCells rotates and offsets the corners and
 * floors the extreme coordinates to cell indices. It returns the whole index range without testing
 * cells one by one.
 */
using System.Collections.Generic;
using UnityEngine;

public class GridManager : MonoBehaviour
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
        // boxSize.x runs along local x and boxSize.y along local z; the corners go round the
        // rectangle in order.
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
            // The Vector2's y carries the z coordinate after the round trip through 3D.
            corners[i] = new Vector2(rotatedCorner.x + boxPosition.x, rotatedCorner.z + boxPosition.z); // 转换回2D并平移
        }

        // 计算包围长方体的边界
        float minX = Mathf.Min(corners[0].x, corners[1].x, corners[2].x, corners[3].x);
        float maxX = Mathf.Max(corners[0].x, corners[1].x, corners[2].x, corners[3].x);
        float minZ = Mathf.Min(corners[0].y, corners[1].y, corners[2].y, corners[3].y);
        float maxZ = Mathf.Max(corners[0].y, corners[1].y, corners[2].y, corners[3].y);

        // 转换为单元格的坐标
        int minXCell = Mathf.FloorToInt(minX / cellSize);
        // With the defaults the corners span x 30.93–35.87 and z 43.21–46.99. These floor to cells
        // 30–35 and 43–46, giving 24 cells.
        int maxXCell = Mathf.FloorToInt(maxX / cellSize);
        int minZCell = Mathf.FloorToInt(minZ / cellSize);
        int maxZCell = Mathf.FloorToInt(maxZ / cellSize);

        List<Vector2Int> occupiedCells = new List<Vector2Int>();

        // 遍历包围长方体的每个网格单元格
        for (int x = minXCell; x <= maxXCell; x++)
        {
            for (int z = minZCell; z <= maxZCell; z++)
            {
                occupiedCells.Add(new Vector2Int(x, z));
            }
        }

        return occupiedCells;
    }

    void VisualizeOccupiedCells(List<Vector2Int> occupiedCells)
    {
        foreach (var cell in occupiedCells)
        {
            // Cell x covers x·cellSize up to (x+1)·cellSize, so adding half a cell puts the marker
            // at its centre.
            Vector3 position = new Vector3(cell.x * cellSize + cellSize / 2, 0, cell.y * cellSize + cellSize / 2);
            Instantiate(cellPrefab, position, Quaternion.identity);
        }
    }
}
