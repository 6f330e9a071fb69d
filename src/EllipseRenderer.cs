/*
 * Redraws a closed ellipse, rotated about Y, on its LineRenderer every frame, so inspector changes
 * to radii, rotation and center show at once.
 */
using UnityEngine;

public class EllipseRenderer : MonoBehaviour
{
    public float xRadius = 5f;
    public float yRadius = 3f;
    public int segments = 50;
    public float rotationAngle = 30f;

    public Vector3 centerPosition = Vector3.zero;

    private LineRenderer lineRenderer;

    void Start()
    {
        lineRenderer = GetComponent<LineRenderer>();
        lineRenderer.positionCount = segments + 1;
        lineRenderer.useWorldSpace = false;
        DrawEllipse();
    }

    void Update()
    {
        DrawEllipse();
    }

    void DrawEllipse()
    {
        // segments + 1 points cover a full turn so the last point meets the first; 50 segments
        // give 7.2 degrees each, starting on the Z axis at yRadius and lifted 0.1.
        float angle = 2 * Mathf.PI / segments;
        float currentAngle = 0f;
        Quaternion rotation = Quaternion.Euler(0, rotationAngle, 0);
        for (int i = 0; i <= segments; i++)
        {
            Vector3 position = new Vector3(
                Mathf.Sin(currentAngle) * xRadius,
                0.1f,
                Mathf.Cos(currentAngle) * yRadius
            );

            position = rotation * position;
            position += centerPosition;

            lineRenderer.SetPosition(i, position);
            currentAngle += angle;
        }
    }
}
