/*
 * Builds a polyline through waypoint Transforms once at start and draws it as gizmos. Start copies
 * the waypoint positions into smoothPath. GenerateDynamicTrajectory then hands each consecutive
 * pair to GenerateTrapezoidalProfile and appends the returned points to dynamicTrajectory, which
 * OnDrawGizmos joins with red lines.
 */
using UnityEngine;
using System.Collections.Generic;

public class DynamicTrajectoryGenerator : MonoBehaviour
{
    public float maxSpeed = 10f; // 最大速度
    public float maxAcceleration = 5f; // 最大加速度
    public List<Transform> transforms = new List<Transform>(); // 输入的点

    public List<Vector3> smoothPath;
    

    private List<Vector3> dynamicTrajectory = new List<Vector3>();

    void Start()
    {
        // Positions are appended after whatever smoothPath already holds from the inspector.
        for(int i=0;i<transforms.Count;++i)
            smoothPath.Add(transforms[i].position);
        GenerateDynamicTrajectory();
    }

    void GenerateDynamicTrajectory()
    {
        dynamicTrajectory = new List<Vector3>();

        for (int i = 0; i < smoothPath.Count - 1; i++)
        {
            Vector3 start = smoothPath[i];
            Vector3 end = smoothPath[i + 1];
            float distance = Vector3.Distance(start, end);

            // 计算速度变化
            float targetSpeed = Mathf.Min(maxSpeed, Mathf.Sqrt(2 * maxAcceleration * distance));

            // 生成梯形速度变化轨迹
            List<Vector3> profile = GenerateTrapezoidalProfile(start, end, targetSpeed, maxAcceleration);
            // targetSpeed is the smaller of maxSpeed and √(2·a·d), the speed reachable from rest
            // over distance d. With the defaults and d = 20, √200 ≈ 14.1, so 10 is used. Shared
            // waypoints end one profile and start the next, so each appears twice in a row.
            dynamicTrajectory.AddRange(profile);
        }

        Debug.Log("Generated dynamic trajectory with " + dynamicTrajectory.Count + " points.");
    }

    List<Vector3> GenerateTrapezoidalProfile(Vector3 start, Vector3 end, float targetSpeed, float maxAccel)
    {
        List<Vector3> profile = new List<Vector3>();
        profile.Add(start);

        float distance = Vector3.Distance(start, end);
        float currentSpeed = 0f;
        float deltaSpeed = maxAccel;

        // 加速阶段
        while (currentSpeed < targetSpeed)
        {
            float deltaTime = (targetSpeed - currentSpeed) / deltaSpeed;
            float possibleDistance = currentSpeed * deltaTime + 0.5f * deltaSpeed * Mathf.Pow(deltaTime, 2);

            // From rest, reaching targetSpeed covers v²/(2a). In the example that is 100/10 = 10,
            // less than 20, so one point is added halfway. A zero-length segment gives speed 0 and
            // skips the loop.
            if (possibleDistance >= distance)
            {
                currentSpeed = targetSpeed; 
                break;
            }

            Vector3 newPosition = Vector3.Lerp(start, end, possibleDistance / distance);
            profile.Add(newPosition);
            currentSpeed = targetSpeed;
        }

        profile.Add(end);

        return profile;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        for (int i = 1; i < dynamicTrajectory.Count; i++)
        {
            Gizmos.DrawLine(dynamicTrajectory[i - 1], dynamicTrajectory[i]);
        }
    }
}
