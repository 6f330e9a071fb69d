/*
 * Simulates a radar by casting rayCount rays from this object every 0.04 s, spreading directions
 * with a Fibonacci sphere pattern and then forcing them into configured angle ranges. Each hit on
 * a collider not tagged "Stop" adds a PointData to ManageData.pointDatas and a labeled point to
 * the injected IManagerData point cloud. The PointData's type code comes from the collider's tag.
 * Both lists, along with tempAllTrackBoxs, are emptied at the start of each scan. Pressing K logs
 * the track boxes as JSON.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Newtonsoft.Json;
using Simulation.Data;
using UnityEngine;

/// <summary>
/// 4D点云
/// </summary>
public class Radar4D : MonoBehaviour
{
    public int rayCount = 5000;       // 射线总数
    public float maxDistance = 100f;  // 打击最大距离
    public float xAngleMin = -30f;    // X轴角度下限
    public float xAngleMax = 30f;     // X轴角度上限
    public float yAngleMin = -45f;    // Y轴角度下限
    public float yAngleMax = 45f;     // Y轴角度上限
    public float zAngleMin = -180f;    // Z轴角度下限
    public float zAngleMax = 180f;     // Z轴角度上限
    public int raysPerFrame = 1000;   // 单次更新的射线数
    private int currentRayIndex = 0;

    private GameObject hitGameObj;

    private IManagerData _managerData;

    void Start()
    {
        Application.targetFrameRate = 30;
        StartCoroutine(UpdateData());
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.K))
        {
            foreach (var item in Singleton<ManageData>.instance.tempAllTrackBoxs.Keys)
            {
                Debug.Log(item + ":" + JsonConvert.SerializeObject(Singleton<ManageData>.instance.tempAllTrackBoxs[item]));
            }
        }
    }

    private IEnumerator UpdateData()
    {
        // Resolved once before the loop; every scan writes into its pointCloudV3Data.
        _managerData = DependencyInJector.Resolve<IManagerData>();

        while (true)
        {
            yield return new WaitForSeconds(0.04f);
            // Each scan starts from empty lists, so points do not accumulate across scans.
            Singleton<ManageData>.instance.tempAllTrackBoxs.Clear();
            Singleton<ManageData>.instance.pointDatas.Clear();
            _managerData.pointCloudV3Data.PointClouds.Clear();

            // All rayCount rays run in one pass between waits, with each index offset by
            // currentRayIndex.
            for (int i = 0; i < rayCount; i++)
            {
                int index = currentRayIndex + i;
                Vector3 direction = FibonacciSphereDirection(index, rayCount);
                direction = AdjustDirectionToRange(direction, xAngleMin, xAngleMax, yAngleMin, yAngleMax, zAngleMin, zAngleMax);
                direction = transform.TransformDirection(direction);

                // Rays reach at most maxDistance, and misses add nothing.
                if (Physics.Raycast(transform.position, direction, out RaycastHit hit, maxDistance))
                {
                    hitGameObj = hit.collider.gameObject;

                    if (!hitGameObj.tag.Equals("Stop"))
                    {
                        Vector3 hitPoint = hit.point;
                        // Time.time at the moment of the hit, in seconds since startup.
                        float timestamp = Time.time;

                        PointData point = new PointData
                        {
                            x = hitPoint.x,
                            y = hitPoint.y,
                            z = hitPoint.z,
                            time = timestamp,
                            type = GetObjectType(hit.collider.gameObject.tag)
                        };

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

                        Singleton<ManageData>.instance.pointDatas.Add(point);
                        
                        _managerData.pointCloudV3Data.PointClouds.Add(pointcloud);
                    }
                }
            }
        }
    }

    // 斐波那契球分布
    private Vector3 FibonacciSphereDirection(int index, int total)
    {
        // phi spreads evenly in cosine from near 0 toward π as index runs from 0 to total-1; for
        // total 5000 and index 0, phi = acos(1 - 1/5000) ≈ 0.02 rad. theta advances by π(1+√5) per
        // index, a golden-ratio spacing around the axis.
        float phi = Mathf.Acos(1f - 2f * (index + 0.5f) / total);
        float theta = Mathf.PI * (1f + Mathf.Sqrt(5f)) * index;

        float x = Mathf.Sin(phi) * Mathf.Cos(theta);
        float y = Mathf.Sin(phi) * Mathf.Sin(theta);
        // Uses cos(0.8·phi) instead of cos(phi), so the vector is not unit length; for phi = π, z
        // = cos(0.8π) ≈ -0.81.
        float z = Mathf.Cos(phi * 0.8f); // 竖直方向范围收窄

        return new Vector3(x, y, z);
    }

    // 方向向量角度调整
    private Vector3 AdjustDirectionToRange(Vector3 direction, float xMin, float xMax, float yMin, float yMax, float zMin, float zMax)
    {
        float xMinRad = Mathf.Deg2Rad * xMin;
        float xMaxRad = Mathf.Deg2Rad * xMax;
        float yMinRad = Mathf.Deg2Rad * yMin;
        float yMaxRad = Mathf.Deg2Rad * yMax;
        float zMinRad = Mathf.Deg2Rad * zMin;
        float zMaxRad = Mathf.Deg2Rad * zMax;

        // Each Atan2 gives an angle in [-π, π] from one pair of components: y-z for xAngle, x-z
        // for yAngle and x-y for zAngle.
        float xAngle = Mathf.Atan2(direction.y, direction.z);
        float yAngle = Mathf.Atan2(direction.x, direction.z);
        float zAngle = Mathf.Atan2(direction.y, direction.x);

        // If any angle falls outside its range, the direction is replaced by one built from random
        // angles within each range; in-range directions pass through unchanged. With the defaults,
        // (1, 0, 0.5) has yAngle ≈ 63°, beyond 45°, so it is replaced.
        if (xAngle < xMinRad || xAngle > xMaxRad || yAngle < yMinRad || yAngle > yMaxRad || zAngle < zMinRad || zAngle > zMaxRad)
        {
            // 如果角度超出范围，将其调整到范围内
            float newXAngle = Random.Range(xMinRad, xMaxRad);
            float newYAngle = Random.Range(yMinRad, yMaxRad);
            float newZRotation = Random.Range(zMinRad, zMaxRad);

            // Components are built from the random angles and are not normalized.
            float newX = Mathf.Cos(newYAngle) * Mathf.Cos(newZRotation);
            float newY = Mathf.Cos(newXAngle) * Mathf.Sin(newZRotation);
            float newZ = Mathf.Sin(newXAngle);

            return new Vector3(newX, newY, newZ);
        }
        else
        {
            return direction;
        }
    }

    /// <summary>
    /// Maps known tags to eType codes; any other tag gives -1.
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
            case "prop":
                return (int)eType.PROP;
            case "tree":
                return (int)eType.TREE;
            default:
                return -1;
        }
    }
}
