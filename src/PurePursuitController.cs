/*
 * Turns the object once at startup toward a target, using the pure-pursuit steering formula with
 * the wheelbase taken from the object's z scale. The angle is clamped to ±maxSteeringAngle and
 * applied as an absolute yaw.
 */
using UnityEngine;

public class PurePursuitController : MonoBehaviour {
    public Transform target;        // 目标位置
    public float maxSteeringAngle = 30f; // 最大转向角度
    
    private Rigidbody rb;
    private float wheelbase;        // 车辆轴距
    
    void Awake()
    {
        wheelbase = CalculateWheelbase();
    }

    void Start () {

        if(target == null)
        {
            return;
        }

        Vector3 targetPoint = target.position;
        Vector3 currentPosition = transform.position;
        Vector3 pursuitVector = targetPoint - currentPosition;

        float localX = transform.InverseTransformPoint(targetPoint).x;
        // Computes atan(2·L·x / d²), with x the target's local sideways offset. For example, L=2,
        // x=1 and d²=16 give atan(0.25) ≈ 14°.
        float steeringAngle = Mathf.Atan2(2 * wheelbase * localX, pursuitVector.sqrMagnitude) * Mathf.Rad2Deg;

        steeringAngle = Mathf.Clamp(steeringAngle, -maxSteeringAngle, maxSteeringAngle);
        ApplySteering(steeringAngle);
    }

    private float CalculateWheelbase()
    {
        return transform.localScale.z;
    }
    
    void ApplySteering(float steeringAngle)
    {
        Quaternion newRotation = Quaternion.Euler(0f, steeringAngle, 0f);
        // Replaces the world rotation instead of adding to the current heading.
        transform.rotation = newRotation;
    }
    
}
