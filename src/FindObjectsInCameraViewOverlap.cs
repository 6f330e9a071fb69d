/*
 * Every 0.02 seconds, rebuilds the shared top-down frame data: tracked vehicles (TrackBox),
 * crossing lines, boundary-line and road-center-line polylines, and traffic lights. Each item must
 * pass the camera visibility test and the ShouldAddOBJ height rules, and its position is converted
 * into car-relative coordinates. Every tagged group except lampposts is looked up once, when the
 * coroutine first runs; lampposts are searched on every pass. Track boxes and lanes are rebuilt
 * under _lockObjectLane, and traffic lights under _locktrafficLightInfo. Start launches the
 * coroutine at once and registers open and close handlers with SingletonManager; these resume or
 * stop the same enumerator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Diagnostics;
using Vector3 = UnityEngine.Vector3;
public class FindObjectsInCameraViewOverlap : MonoBehaviour
{
    public Camera topDownCamera;
    public RectTransform canvasRectTransform; // 赋值为你的Canvas的RectTransform
    private IManagerData _managerData;
    public Transform car;
    System.Collections.IEnumerator enumerator;

    void Start()
    {
        _managerData = DependencyInJector.Resolve<IManagerData>();
        enumerator = DetectObjectsInView();
        MonoBehaviourSingleton<SingletonManager>.Instance.AttachMethod(OpenBEVTrackingBox);
        MonoBehaviourSingleton<SingletonManager>.Instance.AttachMethod(CloseBEVTrackingBox);
        StartCoroutine(enumerator);
        
    }

    void OpenBEVTrackingBox()
    {
        if(enumerator != null)
        {
            StopCoroutine(enumerator);
        }
        // Resumes the same iterator, so the tag arrays gathered on its first run stay in use after
        // a stop and restart.
        StartCoroutine(enumerator);
    }

    void CloseBEVTrackingBox()
    {
        StopCoroutine(enumerator);
    }
    System.Collections.IEnumerator DetectObjectsInView()
    {

        var allBoundLines = new List<GameObject[]>();
        var allRoadCenterLines = new List<GameObject[]>();
        allBoundLines.Clear();
        allRoadCenterLines.Clear();
        // Builds tags BoundLine1 through BoundLine17, one array per tag; each tag's objects form
        // one polyline ordered by LanePointProperty.index.
        for (int i = 1; i < 18; i++)
        {
            string tagName = $"BoundLine{i}";
            allBoundLines.Add(GameObject.FindGameObjectsWithTag(tagName));
        }
        // Same for RoadCenterLine1 through RoadCenterLine27.
        for (int i = 1; i < 28; i++)
        {
            string tagName = $"RoadCenterLine{i}";
            allRoadCenterLines.Add(GameObject.FindGameObjectsWithTag(tagName));
        }
        GameObject[] objects = GameObject.FindGameObjectsWithTag("TrackBox");
        GameObject[] objCrossingLines = GameObject.FindGameObjectsWithTag("CrossingLine");

        // Viewport width becomes 0.7 of its height, which narrows the area IsObjectInView accepts.
        topDownCamera.aspect = 0.7f;

        while (true)
        {
            yield return new WaitForSeconds(0.02f);
            lock (_managerData._lockObjectLane)
            {
                _managerData.frameData.TrackBoxs.Clear();
                foreach (GameObject obj in objects)
                {
                    if (obj != null && IsObjectInView(obj) && ShouldAddOBJ(this.car, obj.transform))
                    {
                        CarProperty carProperty;
                        obj.TryGetComponent<CarProperty>(out carProperty);
                        var trackBox = carProperty.ShowData();
                        var point = new Simulation.Data.PointV3();
                        // Heading is the object's yaw minus the car's yaw in degrees, without
                        // wrapping: an object at 10 and a car at 350 give -340.
                        trackBox.Heading = obj.transform.eulerAngles.y - this.car.transform.eulerAngles.y;
                        Vector2 vehiclePoint = PointToVehicleCoordinate(obj.transform.position, this.car.transform.position);
                        point.X = vehiclePoint.x;
                        point.Y = 0;
                        point.Z = vehiclePoint.y;
                        trackBox.CenterPos = point;
                        _managerData.frameData.TrackBoxs.Add(trackBox);
                    }
                }
                _managerData.frameData.Lans.Clear();
                foreach (GameObject objCrossingLine in objCrossingLines)
                {
                    if (IsObjectInView(objCrossingLine))
                    {
                        var lane = new Simulation.Data.Lane();

                        var script = objCrossingLine.GetComponent<LanePointProperty>();
                        lane.Type = script.type;
                        var pointA = new Simulation.Data.PointV2();
                        var pointB = new Simulation.Data.PointV2();

                        // Only types 1 and 2 get their two endpoints; a crossing line of any other
                        // type is added with an empty point list.
                        if (lane.Type == 1 || lane.Type == 2)
                        {
                            Vector2 vehiclePointA = PointToVehicleCoordinate(script.PointA.position, this.car.transform.position);
                            pointA.X = vehiclePointA.x;
                            pointA.Y = vehiclePointA.y;
                            Vector2 vehiclePointB = PointToVehicleCoordinate(script.PointB.position, this.car.transform.position);
                            pointB.X = vehiclePointB.x;
                            pointB.Y = vehiclePointB.y;
                            lane.Points.Add(pointA);
                            lane.Points.Add(pointB);
                        }
                        // Visibility is checked before the lane is built, but the height rule here
                        // decides only whether it is appended.
                        if(lane !=null && ShouldAddOBJ(this.car, objCrossingLine.transform))
                        {
                            _managerData.frameData.Lans.Add(lane);
                        }
                        
                        
                    }
                }
                for (int i = 0; i < allBoundLines.Count; i++)
                {
                    var lane = new Simulation.Data.Lane();
                    var bounds = new List<LanePointProperty>();
                    foreach (GameObject boundLine in allBoundLines[i])
                    {
                        var script = boundLine.GetComponent<LanePointProperty>();
                        if (IsObjectInView(boundLine) && ShouldAddOBJ(this.car, boundLine.transform))
                        {
                            bounds.Add(script);
                        }
                    }
                    // 根据点的索引进行排序
                    bounds = bounds.OrderBy(p => p.index).ToList();
                    int count = bounds.Count;
                    if (count > 0)
                    {
                        // After the sort this equals the first element's index.
                        int minValue = bounds.Min(m => m.index);

                        // 产生反转的节点
                        int nonConsecutiveIndex = FindNonConsecutiveIndex(bounds);
                        // When the visible points include index 0 and have a gap, each side of the
                        // first gap is reversed in place. Sorted indices 0,1,2,7,8 have their gap
                        // at position 2, so 0..2 becomes 2,1,0 and 3..4 becomes 8,7, giving
                        // 2,1,0,8,7.
                        if (nonConsecutiveIndex != -1 && minValue == 0)
                        {
                            bounds.Reverse(0, nonConsecutiveIndex + 1);    // 反转非连续索引之前的部分
                            bounds.Reverse(nonConsecutiveIndex + 1, count - nonConsecutiveIndex - 1);  // 反转非连续索引之后的部分
                        }
                    }

                    // 增加点到车道线中
                    foreach (var script in bounds)
                    {
                        // Every point overwrites the lane type, so the last point's type is the
                        // one kept.
                        lane.Type = script.type;
                        var point = new Simulation.Data.PointV2();
                        Vector2 vehiclePoint = PointToVehicleCoordinate(script.PointA.position, this.car.transform.position);
                        point.X = vehiclePoint.x;
                        point.Y = vehiclePoint.y;
                        lane.Points.Add(point);
                    }
                    // A line with no visible points adds no lane.
                    if (lane.Points.Count > 0)
                    {
                        _managerData.frameData.Lans.Add(lane);
                    }
                }
                for (int i = 0; i < allRoadCenterLines.Count; i++)
                {
                    var lane = new Simulation.Data.Lane();
                    var bounds = new List<LanePointProperty>();
                    foreach (GameObject boundLine in allRoadCenterLines[i])
                    {
                        var script = boundLine.GetComponent<LanePointProperty>();
                        if (IsObjectInView(boundLine) && ShouldAddOBJ(this.car, boundLine.transform))
                        {
                            bounds.Add(script);
                        }
                    }
                    // 根据点的索引进行排序
                    bounds = bounds.OrderBy(p => p.index).ToList();
                    // 增加点到车道线中
                    foreach (var script in bounds)
                    {
                        lane.Type = script.type;
                        var point = new Simulation.Data.PointV2();
                        Vector2 vehiclePoint = PointToVehicleCoordinate(script.PointA.position, this.car.transform.position);
                        point.X = vehiclePoint.x;
                        point.Y = vehiclePoint.y;
                        lane.Points.Add(point);
                    }
                    if (lane.Points.Count > 0)
                    {
                        _managerData.frameData.Lans.Add(lane);
                    }
                }
            }
            
            lock (_managerData._locktrafficLightInfo)
            {
                // Unlike the other groups, lampposts are searched every pass, so newly tagged ones
                // are picked up.
                GameObject[] lamppost = GameObject.FindGameObjectsWithTag("Lamppost");
                _managerData.trafficLightInfo.LightInfo.Clear();
                foreach (GameObject obj in lamppost)
                {
                    if (obj != null && IsObjectInView(obj) && ShouldAddOBJ(this.car, obj.transform))
                    {
                        LightProperty lightProperty;
                        obj.TryGetComponent<LightProperty>(out lightProperty);
                        var trafficLight = new Simulation.Data.TrafficLight();
                        trafficLight.Status = (int)lightProperty.status;
                        Vector2 vehiclePoint = PointToVehicleCoordinate(obj.transform.position, this.car.transform.position);
                        trafficLight.X = vehiclePoint.x;
                        trafficLight.Y = 0;
                        trafficLight.Z = vehiclePoint.y;
                        _managerData.trafficLightInfo.LightInfo.Add(trafficLight);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the position i of the first neighbouring pair whose indices do not differ by exactly
    /// 1, or -1 for fewer than two items or a fully consecutive run. Duplicate indices count as a
    /// gap: 3,3 returns 0.
    /// </summary>
    public int FindNonConsecutiveIndex(List<LanePointProperty> points)
    {
        for (int i = 0; i < points.Count - 1; i++)
        {
            if (points[i].index + 1 != points[i + 1].index)
            {
                return i; // 返回非连续索引的位置
            }
        }
        return -1; // 如果所有索引连续，返回-1
    }

    /// <summary>
    /// Maps a world point to a 1024 by 1024 pixel frame with y measured from the top, then negates
    /// y. Viewport (0.25, 0.75) becomes (256, 256), then (256, -256).
    /// </summary>
    private Vector2 VectorToViewPort(Vector3 worldPosition)
    {
        // 将世界坐标转换为视口坐标
        Vector3 viewportPos = topDownCamera.WorldToViewportPoint(worldPosition);

        // 将视口坐标转换为分辨率
        Vector2 screenPos = new Vector2(viewportPos.x * 1024, (1 - viewportPos.y) * 1024);

        return new Vector2(screenPos.x, screenPos.y * (-1f));
    }
    /// <summary>
    /// Subtracts the car position and a 1.5 offset on world x, drops height, and rotates the result
    /// about the negated offset by car yaw plus 90 degrees; the returned Vector2 holds the rotated
    /// x and z.
    /// </summary>
    private Vector2 PointToVehicleCoordinate(Vector3 objVector3, Vector3 carVector3)
    {
        Vector3 rearForward = new Vector3(1.5f, 0, 0);
        Vector3 temp = (objVector3 - carVector3) - rearForward;
        Vector3 point = new Vector3() { x = temp.x, y = 0, z = temp.z };
        Vector3 resultPoint = RotateAround(point, (-1) * rearForward, this.car.transform.eulerAngles.y + 90);

        return new Vector2() { x = resultPoint.x, y = resultPoint.z };
    }


    /// <summary>
    /// Rotates pointA about centerB in the x-z plane by angleDegrees; the returned y is always 0.
    /// </summary>
    private Vector3 RotateAround(Vector3 pointA, Vector3 centerB, float angleDegrees)
    {
        float angleRadians = angleDegrees * Mathf.Deg2Rad;
        float x = (pointA.x - centerB.x) * Mathf.Cos(angleRadians) - (pointA.z - centerB.z) * Mathf.Sin(angleRadians) + centerB.x;
        float y = (pointA.x - centerB.x) * Mathf.Sin(angleRadians) + (pointA.z - centerB.z) * Mathf.Cos(angleRadians) + centerB.z;
        return new Vector3(x, 0, y);
    }
    private bool IsObjectInView(GameObject obj)
    {
        Vector3 objPos = topDownCamera.WorldToViewportPoint(obj.transform.position);
        return objPos.x >= 0 && objPos.x <= 1 && objPos.y >= 0 && objPos.y <= 1 && objPos.z > 0;
    }
    /// <summary>
    /// Accepts an object by height band of the car. If the car is above 4.5, objects above 1.5
    /// pass. If the car is above 0.2 and at most 4.5, objects above -1 pass. If the car is below
    /// 0.2, objects strictly between -1 and 2.5 pass. A car at exactly 0.2 matches no branch, so
    /// nothing passes.
    /// </summary>
    private bool ShouldAddOBJ(Transform car, Transform obj)
    {
        if (obj.position.y > 1.5f && car.transform.position.y > 4.5f)
        {
            return true;
        }
        else if (obj.position.y > -1f && car.transform.position.y > 0.2f && car.transform.position.y <= 4.5f)
        {
            return true;
        }
        else if (obj.position.y > -1f && car.transform.position.y < 0.2f && obj.position.y < 2.5f)
        {
            return true;
        }
        return false;

    }
}
