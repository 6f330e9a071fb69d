/*
 * Orbits the attached camera around a target and zooms it with the scroll wheel. Dragging with the
 * left mouse button, while the pointer is not over a UI element, adds to two velocities. Each
 * LateUpdate feeds those velocities into yaw and pitch, then decays them toward zero, so the orbit
 * coasts after the button is released. The camera sits distance units behind the target and 3
 * units above it, along the resulting rotation.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CameraRotation : MonoBehaviour
{
    public Transform target;
    public float distance = 5;  // Distance between camera and location pivot
    public float xSpeed = 5;    // Mouse movement speed x-axis
    public float ySpeed = 5;    // Mouse movement speed y-axis
    public float yMinLimit = 10; // Minimum angle of the x-axis.
    public float yMaxLimit = 80; // Maximum angle of the x-axis.
    public float distanceMin = .5f;
    public float distanceMax = 15;
    public float smoothTime = 2f;

    /// <summary>
    /// Yaw accumulator in degrees. It starts at 180, and 90 more is added when the rotation is
    /// built.
    /// </summary>
    float rotationYAxis = 180.0f;

    float rotationXAxis = 0.0f;

    float velocityX = 0.0f;
    float velocityY = 0.0f;

    Quaternion rotation;
    Vector3 position;

    void Start()
    {
        Camera targetCamera = GetComponent<Camera>();
        Vector3[] tfcFarCorners = new Vector3[4];
        targetCamera.CalculateFrustumCorners(targetCamera.rect, 1000f, Camera.MonoOrStereoscopicEye.Mono, tfcFarCorners);
    }

    void LateUpdate()
    {
        if (target)
        {
            if (!EventSystem.current.IsPointerOverGameObject())
            {
                if (Input.GetMouseButton(0))
                {
                    velocityX += xSpeed * Input.GetAxis("Mouse X") * smoothTime;
                    velocityY += ySpeed * Input.GetAxis("Mouse Y") * smoothTime;
                }
            }

            rotationYAxis += velocityX;
            rotationXAxis -= velocityY;

            rotationXAxis = ClampAngle(rotationXAxis, yMinLimit, yMaxLimit);

            rotation = Quaternion.Euler(rotationXAxis, rotationYAxis + 90, 0);
            // Scrolling with a positive axis value shrinks the distance by five times that value,
            // kept within distanceMin..distanceMax.
            distance = Mathf.Clamp(distance - (Input.GetAxis("Mouse ScrollWheel") * 5), distanceMin, distanceMax);

            Vector3 negDistance = new Vector3(0.0f, 3f, -distance);
            position = rotation * negDistance + target.position;

            transform.rotation = rotation;
            transform.position = position;

            // Lerp toward zero keeps (1 - deltaTime*smoothTime) of the velocity each frame. With
            // smoothTime 2 at 0.02 s per frame, about 96% remains.
            velocityX = Mathf.Lerp(velocityX, 0, Time.deltaTime * smoothTime);
            velocityY = Mathf.Lerp(velocityY, 0, Time.deltaTime * smoothTime);
        }

    }

    /// <summary>
    /// Wraps the angle into [-360, 360] in steps of 360, then clamps it to [min, max]. With limits
    /// 10..80, 400 becomes 40 and stays 40, while -5 becomes 10.
    /// </summary>
    public static float ClampAngle(float angle, float min, float max)
    {
        while (angle < -360 || angle > 360)
        {
            if (angle < -360)
            {
                angle += 360;
            }

            if (angle > 360)
            {
                angle -= 360;
            }
        }

        return Mathf.Clamp(angle, min, max);
    }
}
