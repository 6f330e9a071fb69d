/*
 * Draws an ellipse with the attached LineRenderer in the object's local XZ plane, turned by
 * rotationAngle degrees about Y. It redraws every frame so changes to the radii or angle appear at
 * once.
 */
using UnityEngine;

public class RotatedEllipseRenderer : MonoBehaviour
{
    public float xRadius = 5f;
    public float yRadius = 3f;
    public int segments = 50;
    public float rotationAngle = 30f; // 旋转角度（度）
    private LineRenderer lineRenderer;
    void Start()
    {
        lineRenderer = GetComponent<LineRenderer>();
        // One extra point repeats the start point at 2π and closes the loop. With segments 50, the
        // step is 2π/50, about 0.126 radians, and point 50 lands back on point 0.
        lineRenderer.positionCount = segments + 1;
        lineRenderer.useWorldSpace = false;
        DrawRotatedEllipse();
    }
    void Update()
    {
        DrawRotatedEllipse();
    }
    void DrawRotatedEllipse()
    {
        float angle = 2f * Mathf.PI / segments;
        float currentAngle = 0f;

        // 根据旋转角度（度）创建绕Y轴的旋转
        Quaternion rotation = Quaternion.Euler(0, rotationAngle, 0);

        for (int i = 0; i <= segments; i++)
        {
            // 计算椭圆上的坐标
            float x = Mathf.Cos(currentAngle) * xRadius;
            float y = Mathf.Sin(currentAngle) * yRadius;

            // 将计算出的坐标旋转
            Vector3 pos = rotation * new Vector3(x, 0, y);

            lineRenderer.SetPosition(i, pos);

            currentAngle += angle;
        }
    }

}
