/*
 * Drives the object each frame with a kinematic bicycle model. Heading theta (radians, seeded from
 * the starting yaw) turns at speed / wheelBase * tan(steeringAngle), and the position advances
 * along (sin theta, 0, cos theta), the way the object faces.
 */
using UnityEngine;

public class KinematicModel : MonoBehaviour
{
    public float speed = 5f; // 速度
    public float wheelBase = 2.5f; // 轴距
    public float steeringAngle = 30f; // 转向角度（度）
    private float theta;

    void Start()
    {
        theta = transform.rotation.eulerAngles.y * Mathf.Deg2Rad;
    }

    void Update()
    {
        float deltaTime = Time.deltaTime;
        float delta = steeringAngle * Mathf.Deg2Rad;

        // 更新角度
        theta += (speed / wheelBase) * Mathf.Tan(delta) * deltaTime;

        // 计算新的位置
        Vector3 direction = new Vector3(
            Mathf.Sin(theta),
            0,
            Mathf.Cos(theta)
        );

        transform.position += direction * speed * deltaTime;
        transform.rotation = Quaternion.Euler(0, theta * Mathf.Rad2Deg, 0);
    }
}
