/*
 * Drives through waypoint Transforms in a loop, easing its heading toward each one and moving
 * forward one unit per second.
 */
using UnityEngine;
using vtest;
[RequireComponent(typeof(CarController), typeof(VehicleMotion))]
public class CarController : MonoBehaviour
{
    public Transform[] targetPoints;
    public float steeringSpeed = 5f;
    public float maxSteeringAngle = 30f;
    private int currentTargetIndex;

    void Update()
    {
        // Within 0.5 units the next waypoint is taken, wrapping to the first.
        if (Vector3.Distance(transform.position, targetPoints[currentTargetIndex].position) < 0.5f)
        {
            currentTargetIndex = (currentTargetIndex + 1) % targetPoints.Length;
        }

        Vector3 directionToTarget = targetPoints[currentTargetIndex].position - transform.position;
         // 计算目标方向与当前方向之间的角度差
        float angleToTarget = Mathf.Atan2(directionToTarget.x, directionToTarget.z) * Mathf.Rad2Deg;
        // The clamp bounds the turn from the current heading; a target 45 degrees off the heading
        // gives a turn of 30.
        float steeringAngle = Mathf.Clamp(Mathf.DeltaAngle(transform.eulerAngles.y, angleToTarget), -maxSteeringAngle, maxSteeringAngle);

        // 基于差速的方式调整车辆的偏转
        Quaternion targetRotation = Quaternion.Euler(0, transform.eulerAngles.y + steeringAngle, 0);
        transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, steeringSpeed * Time.deltaTime);

        // 保持车辆的向前速度
        transform.Translate(Vector3.forward * Time.deltaTime);
    }
}
