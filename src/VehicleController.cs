/*
 * Drives a wheeled vehicle toward a target on every physics step. The front wheels steer in
 * proportion to the target's sideways offset, and the rear wheels get motor torque until the
 * vehicle is within stopDistance, when all wheels brake.
 */
using UnityEngine;


public class VehicleController : MonoBehaviour
{
    public Transform target; // 目标位置的Transform
    public float maxSteerAngle = 30f; // 最大转向角度
    public float motorForce = 1000f; // 电机扭矩
    public float stopDistance = 1f; // 停车距离阈值

    /// <summary>
    /// Indices 0 and 1 are steered, and indices 2 and 3 are driven.
    /// </summary>
    public WheelCollider[] wheelColliders; // 车辆四个轮子的WheelCollider数组

    void FixedUpdate()
    {
        // 计算车辆需要转向的角度
        Vector3 localTarget = transform.InverseTransformPoint(target.position);
        // Example: a target at local (3,0,4) has magnitude 5, so the steer angle is 30 × 0.6 =
        // 18°. A target straight ahead gives 0, and one directly to the side gives the full angle.
        float turningAngle = maxSteerAngle * (localTarget.x / localTarget.magnitude);

        // 设置车辆的转向角度
        wheelColliders[0].steerAngle = turningAngle;
        wheelColliders[1].steerAngle = turningAngle;

        // 检查是否接近目标位置
        if (Vector3.Distance(transform.position, target.position) > stopDistance)
        {
            // 设置车辆的驱动力矩
            wheelColliders[2].motorTorque = motorForce;
            wheelColliders[3].motorTorque = motorForce;
            foreach (var wheelCollider in wheelColliders)
            {
                wheelCollider.wheelDampingRate = 0.25f;
                wheelCollider.brakeTorque = 0;
            }
        }
        else
        {
            // 停止车辆
            StopVehicle();
        }
    }

    // 停止车辆
    void StopVehicle()
    {
        foreach (var wheelCollider in wheelColliders)
        {
            wheelCollider.motorTorque = 0;
            wheelCollider.wheelDampingRate = 10000f; // 轮子阻力增加
            wheelCollider.brakeTorque = 100000f; // 添加刹车力矩
        }
    }
}
