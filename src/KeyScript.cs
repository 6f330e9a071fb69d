/*
 * Predicts a vehicle's turning path and shows it in a LineRenderer. Start derives a step length r
 * once from the wheel positions. Update lays out ten points per frame, and each step turns the
 * heading by the collider's current steering angle.
 */
using UnityEngine;

public class KeyScript : MonoBehaviour
{
    public Transform wheelA;
    public Transform wheelB;
    public Transform wheelC;
    public Transform point;
    [SerializeField] float d = 5f;
    public GameObject p;
    public LineRenderer lineRenderer;
    private Vector3[] trajectoryPoints;
    private float r;
    public WheelCollider wheelCollider;

    void Start()
    {
        float dist = Vector3.Distance(wheelC.position, wheelB.position);
        Debug.Log(dist);
        double tan = 11;
        float a = dist * (float)System.Math.Atan(tan);
        Debug.Log(a);
        Vector3 e = Quaternion.LookRotation(wheelB.position - wheelA.position) * Vector3.forward;

        // point sits a units beyond wheelB along the direction from wheelA to wheelB, and r
        // becomes its distance to wheelC.
        point.position = e * a + wheelB.position;

        r = Vector3.Distance(point.position, wheelC.position);

        Debug.Log("半径：" + r);
    }

    void Update()
    {
        // 产生一个连续的弯曲路线
        trajectoryPoints = new Vector3[10];
        float x = 0;
        float z = 0;
        float ang = 0;
        for (int i = 0; i < 10; i++)
        {
            // Dividing the steerAngle degrees by Rad2Deg gives radians; a zero angle yields a
            // straight line along +x.
            float angle = wheelCollider.steerAngle / Mathf.Rad2Deg;
            ang += angle;
            x += r * Mathf.Cos(ang);
            z += -1 * r * Mathf.Sin(ang);
            trajectoryPoints[i] = new Vector3(x, 0.1f, z);
        }

        lineRenderer.positionCount = trajectoryPoints.Length;
        lineRenderer.SetPositions(trajectoryPoints);
    }
}
