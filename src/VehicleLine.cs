/*
 * Shows the turning circle for a fixed front-wheel angle theta. Each frame it turns both front
 * wheels to theta and derives the radius from the wheelbase. It then places target_P at the turn
 * centre beside the rear axle and draws a ring of points around it with the LineRenderer.
 */
using System.Collections.Generic;
using UnityEngine;

public class VehicleLine : MonoBehaviour
{
    public Transform wheelF_L, wheelB_L, wheelF, wheelB, target_P;


    public float theta = 25;//初始的转弯角度theta
    private float diswidth;//轴距
    private float dis_L;
    private float dis_R;

    public LineRenderer lineRenderer;
    private List<Vector3> trajectoryPoints = new List<Vector3>();
    // Start is called before the first frame update
    void Start()
    {
        diswidth = Vector3.Distance(wheelF.position, wheelB.position);

        dis_R = diswidth / Mathf.Sin(theta * Mathf.Deg2Rad);//L/sin(theta)=R  k1=1/sin(theta)
        // dis_L = L/tanθ is the distance from the rear wheel to the turn centre, and dis_R =
        // L/sinθ is the front wheel's radius. With L 2.5 and θ 25°, dis_L ≈ 5.36 and dis_R ≈ 5.92.
        // Theta must be nonzero.
        dis_L = diswidth / Mathf.Tan(theta * Mathf.Deg2Rad);
        Debug.Log("dis_R:" + dis_R.ToString() + "dis_L:" + dis_L.ToString());
        Vector3 center = wheelB.position;

        target_P.position = new Vector3(center.x + dis_L, center.y, center.z);
    }

    // Update is called once per frame
    void Update()
    {
        wheelF.localRotation = Quaternion.Euler(0, theta, 0);
        wheelF_L.localRotation = Quaternion.Euler(0, theta, 0);

        diswidth = Vector3.Distance(wheelF.position, wheelB.position);
        dis_R = diswidth / Mathf.Sin(theta * Mathf.Deg2Rad);
        dis_L = diswidth / Mathf.Tan(theta * Mathf.Deg2Rad);

        Vector3 center = (wheelB_L.position + wheelB.position) / 2;
        float RT = Vector3.Distance(wheelB_L.position, wheelB.position) / 2;

        // The centre is offset along world x, not along the vehicle's own axis. RT adds half the
        // rear track so the offset is measured from the midpoint of the rear wheels.
        target_P.position = new Vector3(center.x + dis_L + RT, center.y, center.z);


        float _R = Vector3.Distance(center, target_P.position);

        trajectoryPoints.Clear();
        // There are 327 points stepped by 1.097561°, so the last point lies at about 357.8°, just
        // short of a full circle. The ring lies in the world XZ plane at target_P's height.
        for (int t = 0; t < 181 + 146; t++)
        {
            float stepAngle = 1.097561f;
            float x = _R * Mathf.Cos(t * stepAngle * Mathf.PI / 180);
            float z = _R * Mathf.Sin(t * stepAngle * Mathf.PI / 180);
            trajectoryPoints.Add(new Vector3(x, 0, z)+ target_P.position);
        }

        lineRenderer.positionCount = trajectoryPoints.Count;
        lineRenderer.SetPositions(trajectoryPoints.ToArray());
    }
}
