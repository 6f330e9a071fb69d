/*
 * Rebuilds the injected IManagerData point cloud from a grid of rays cast from this object every
 * 0.04 s, after a half-second start delay. The grid has horizontalResolution × verticalResolution
 * rays, and hits on colliders not tagged "Stop" are added. Each scan runs while holding
 * _lockPointCloudV3Data. Code taking the same lock therefore sees only a finished scan's list,
 * never one being cleared or filled.
 */
using System;
using System.Collections;
using UnityEngine;

public class RadarSimulator : MonoBehaviour
{
    public int horizontalResolution = 360; // 水平角度分辨率
    public int verticalResolution = 90;    // 垂直角度分辨率
    public float scanDistance = 1000;       // 扫描距离
    public float horizontalStartAngle = 0;  // 水平角度起始值
    public float horizontalEndAngle = 360;  // 水平角度终止值
    public float verticalStartAngle = -45;  // 垂直角度起始值
    public float verticalEndAngle = 45;     // 垂直角度终止值
    /// <summary>
    /// Seconds between scans.
    /// </summary>
    private float updateInterval = 0.04f; // 更新间隔（单位：秒）
    private float lastUpdateTime;

    private GameObject hitGameObj;

    private IManagerData _managerData;

    void Start()
    {
        StartCoroutine(ShowSimulate());
    }

    private IEnumerator ShowSimulate()
    {
        _managerData = DependencyInJector.Resolve<IManagerData>();

        yield return new WaitForSeconds(0.5f);

        while (true)
        {
            yield return new WaitForSeconds(updateInterval);
            lock (_managerData._lockPointCloudV3Data) { SimulateRadar(); }
        }
    }

    void SimulateRadar()
    {
        _managerData.pointCloudV3Data.PointClouds.Clear();
        // Dividing by resolution - 1 places the first and last rays exactly on the start and end
        // angles. For 0..360 over 360 rays the step is about 1.003°, so both 0° and 360° get a
        // ray.
        double horizontalStep = (horizontalEndAngle - horizontalStartAngle) / (horizontalResolution - 1);
        double verticalStep = (verticalEndAngle - verticalStartAngle) / (verticalResolution - 1);
        Vector3 rayOrigin = transform.position;

        for (int i = 0; i < horizontalResolution; i++)
        {
            for (int j = 0; j < verticalResolution; j++)
            {
                double horizontalAngle = horizontalStartAngle + i * horizontalStep;
                // The vertical angle becomes the Euler x rotation and the horizontal angle the y
                // rotation. Both are applied to forward in local space, and the next line turns
                // the result into world space.
                Vector3 rayDirection = Quaternion.Euler((float)(verticalStartAngle + j * verticalStep), (float)horizontalAngle, 0) * Vector3.forward;
                rayDirection = transform.TransformDirection(rayDirection);
                RaycastHit hit;
                if (Physics.Raycast(rayOrigin, rayDirection, out hit, scanDistance))
                {
                    // 获取打击物体的坐标
                    hitGameObj = hit.collider.gameObject;

                    if (!hitGameObj.tag.Equals("Stop"))
                    {
                        Vector3 hitPoint = hit.point;

                        Simulation.Data.PointV3 p = new Simulation.Data.PointV3
                        {
                            X = hitPoint.x,
                            Y = hitPoint.y,
                            Z = hitPoint.z
                        };
                        Simulation.Data.PointCloudV3 pointcloud = new Simulation.Data.PointCloudV3
                        {
                            Coord = p,
                            Type = (int)OjbectLabel.OBJECTLABEL_POINT
                        };

                        // Every hit is labeled OBJECTLABEL_POINT.
                        _managerData.pointCloudV3Data.PointClouds.Add(pointcloud);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same tag mapping as Radar4D except that "prop" and "tree" fall to -1 here.
    /// </summary>
    private int GetObjectType(string tag)
    {
        switch (tag)
        {
            case "car":
                return (int)eType.CAR;
            case "architecture":
                return (int)eType.BUILD;
            case "Lamppost":
                return (int)eType.POLE;
            case "cone":
                return (int)eType.CONE;
            case "floor":
                return (int)eType.FLOOR;
            case "guard":
                return (int)eType.GUARD;

            default:
                return -1;
        }
    }

    void OnDrawGizmos()
    {

    }
}
