/*
 * Moves the object through a list of points at constant speed, heading straight along each segment
 * and turning only when a point is reached. Start appends the Transforms' positions to
 * latticePoints and aims from the first point to the second. Update steps along theta, never past
 * the next point, until within 0.1 of it, then advances currentPointIndex and re-aims.
 */
using UnityEngine;
using System.Collections.Generic;

public class LatticePathFollower : MonoBehaviour
{
    public List<Transform> transforms = new List<Transform>(); // lattice 生成的路径点
    public List<Vector3> latticePoints; // 路径点
    public float speed = 5f; // 基本速度
    public float wheelBase = 2.5f; // 轴距假设值
    private int currentPointIndex = 0; // 当前目标点索引
    private float theta; // 当前朝向角度


    void Start()
    {
        for(int i = 0; i < transforms.Count; i++)
        {
            latticePoints.Add(transforms[i].position);
        }
        // With fewer than two points the object is not moved, and Update returns at once because
        // currentPointIndex 0 is already at or past Count - 1.
        if (latticePoints.Count < 2)
        {
            return;
        }

        // 初始化汽车位置
        transform.position = latticePoints[0];

        // 初始化方向
        theta = Mathf.Atan2(latticePoints[1].z - latticePoints[0].z, latticePoints[1].x - latticePoints[0].x);
    }

    void Update()
    {
        if (currentPointIndex >= latticePoints.Count - 1)
        {
            // 已到达路径终点
            return;
        }

        Vector3 targetPosition = latticePoints[currentPointIndex + 1];

        // 计算运动学方程
        float deltaTime = Time.deltaTime;

        // 更新汽车的位置
        Vector3 direction = new Vector3(
            Mathf.Cos(theta),
            0,
            Mathf.Sin(theta)
        );

        transform.position += direction * Mathf.Min(speed * deltaTime, Vector3.Distance(transform.position, targetPosition));

        // 检查是否到达路径点
        if (Vector3.Distance(transform.position, targetPosition) < 0.1f)
        {
            currentPointIndex++;
            if (currentPointIndex < latticePoints.Count - 1)
            {
                Vector3 nextTarget = latticePoints[currentPointIndex + 1];
                // The new heading is taken from the reached point, not from the current position.
                theta = Mathf.Atan2(nextTarget.z - targetPosition.z, nextTarget.x - targetPosition.x);
            }
        }

        // 更新汽车的方向
        transform.rotation = Quaternion.Euler(0, 90 - theta * Mathf.Rad2Deg, 0);
    }
}
