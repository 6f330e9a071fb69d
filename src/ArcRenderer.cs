/*
 * Draws an elliptical arc in local space on its LineRenderer, recomputing segments + 1 points
 * every frame from the public radii, angles, Y rotation and center. DrawSymmetricArc, GetAngle
 * and GetY instead sweep an arc symmetric about 90 degrees. Its width comes from GetAngle, which
 * also moves the two target Transforms.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArcRenderer : MonoBehaviour
{
    public float endAngle = 180f;
    public float xRadius = 5f;
    public float yRadius = 3f;
    public int segments = 50;
    public float startAngle;
    public float rotationAngle;

    public Vector3 centerPosition = Vector3.zero;

    private LineRenderer lineRenderer;

    [Header("测试绘制已知角度内的椭圆弧形")]
    public float angle;
    List<Vector2> points = new List<Vector2>();
    public Transform targetObjA;
    public Transform targetObjB;


    void Start()
    {
        lineRenderer = GetComponent<LineRenderer>();
        // positionCount is set once, so segments must not change after Start.
        lineRenderer.positionCount = segments + 1;
        lineRenderer.useWorldSpace = false;
    }

    void Update()
    {
        DrawArc();
    }

    void DrawArc()
    {
        // Angles are in degrees here and radians below; start 0, end 180 and 50 segments give 3.6
        // degrees per step and 51 points.
        float angleIncrement = (endAngle - startAngle) * Mathf.Deg2Rad / segments;
        float angle = startAngle * Mathf.Deg2Rad;
        Quaternion rotation = Quaternion.Euler(0, rotationAngle, 0);

        for (int i = 0; i <= segments; i++)
        {
            float x = Mathf.Cos(angle) * xRadius;
            float z = Mathf.Sin(angle) * yRadius;
            Vector3 position = rotation * new Vector3(x, 0, z) + centerPosition;

            // One step of tolerance keeps floating-point drift from dropping the final point at
            // endAngle.
            if (angle <= endAngle * Mathf.Deg2Rad + angleIncrement)
            {
                lineRenderer.SetPosition(i, position);
                angle += angleIncrement;
            }
        }
    }


    void DrawSymmetricArc(float angle, float x, float y)
    {
        float angleIncrement = GetAngle(x, y) * 2 / segments;
        for (int j = 0; j < segments + 1; j++)
        {
            float halfAngle = GetAngle(x, y);
            float fromAngle = 90 - halfAngle;
            float arcX = Mathf.Cos((fromAngle + angleIncrement * j) * Mathf.Deg2Rad) * x;
            float arcZ = Mathf.Sin((fromAngle + angleIncrement * j) * Mathf.Deg2Rad) * y;
            Vector3 position = new Vector3(arcX, 0, arcZ);
            lineRenderer.SetPosition(j, position);
        }
    }

    float GetY(float long_dis, float short_dis)
    {
        return short_dis * Mathf.Sqrt(1 - (1 / (long_dis * long_dis)));
    }

    float GetAngle(float long_dis, float short_dis)
    {
        targetObjA.position = new Vector3(-1, 0, GetY(long_dis, short_dis));
        targetObjB.position = new Vector3(1, 0, GetY(long_dis, short_dis));
        float d1 = Vector3.Distance(targetObjA.position, new Vector3(0, 0, 0));

        // With long_dis 2 and short_dis 1, GetY is 0.866 and d1 is 1.323, so the result is about
        // 49.1 degrees; a long_dis below 1 makes GetY NaN.
        return Mathf.Asin(1 / d1) * Mathf.Rad2Deg;
    }
}
