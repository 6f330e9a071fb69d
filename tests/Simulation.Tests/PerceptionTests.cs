/*
 * Places tagged boxes, lane points, a lamp and parking slots around a car at the origin, runs a
 * few frames, then reads back what the BEV and APA finders, ResetGame, the singleton manager's
 * callbacks and two radars publish, mostly through the resolved IManagerData. Positions are set in
 * world x (right) and z (ahead) and compared through Vehicle, so expected values are in the
 * vehicle frame the code emits. SceneTest resets the scene in its base constructor, which runs
 * before this constructor adds the manager objects and the car.
 */
using System.Linq;
using Simulation.Data;
using UnityEngine;
using Xunit;

public class PerceptionTests : SceneTest
{
    readonly Transform car;

    /// <summary>
    /// Resolved on every access instead of cached in a field, so each read goes through the
    /// injector after the constructor's setup.
    /// </summary>
    static IManagerData data => DependencyInJector.Resolve<IManagerData>();

    public PerceptionTests()
    {
        Make<InitManagerData>();
        Make<SingletonManager>();
        car = new GameObject("car").transform;
    }

    /// <summary>Where the code's vehicle coordinates put a point dx right of and dz ahead of the car at the origin.</summary>
    static Vector2 Vehicle(float dx, float dz) => new Vector2(-dz - 1.5f, dx);

    static GameObject Tagged(string tag, float x, float y, float z)
    {
        var go = new GameObject(tag);
        go.tag = tag;
        go.transform.position = new Vector3(x, y, z);
        return go;
    }

    /// <summary>
    /// Child of the car, turned 90 degrees about x so it looks straight down with its up axis along
    /// world +z; an orthographic size of 20 is half the view height, so it covers z from -20 to 20
    /// around the car.
    /// </summary>
    Camera TopCamera(string name, float height)
    {
        var camera = Make<Camera>(name, car);
        camera.transform.localPosition = new Vector3(0, height, 0);
        camera.transform.localRotation = Quaternion.Euler(90, 0, 0);
        camera.orthographic = true;
        camera.orthographicSize = 20;
        return camera;
    }

    FindObjectsInCameraViewOverlap Bev()
    {
        var bev = Make<FindObjectsInCameraViewOverlap>();
        bev.topDownCamera = TopCamera("top", 30);
        bev.car = car;
        return bev;
    }

    static LanePointProperty LanePoint(string tag, int index, int type, float x, float z)
    {
        var point = Tagged(tag, x, 0, z).AddComponent<LanePointProperty>();
        point.index = index;
        point.type = type;
        point.PointA = point.transform;
        return point;
    }

    /// <summary>
    /// A collider size of 2 × 1.5 × 4.5 is expected back as width 2, height 1.5 and length 4.5.
    /// </summary>
    static CarProperty TrackBox(float x, float y, float z)
    {
        var box = Tagged("TrackBox", x, y, z);
        var property = box.AddComponent<CarProperty>();
        property.boxCollider = box.AddComponent<BoxCollider>();
        property.boxCollider.size = new Vector3(2, 1.5f, 4.5f);
        property.carType = CarType.bus;
        return property;
    }

    static void AssertPoint(Vector2 expected, PointV2 actual)
    {
        Assert.Equal(expected.x, actual.X, 3);
        Assert.Equal(expected.y, actual.Y, 3);
    }

    [Fact]
    public void BevFrameHoldsTheBoxesLanesAndLightsInView()
    {
        Bev();
        // Only this box is expected in the frame: the next sits 100 units to the side and the
        // third is lifted 3 units off the ground. Its 30 degree yaw must come back as the heading.
        TrackBox(4, 0, 10).transform.rotation = Quaternion.Euler(0, 30, 0);
        TrackBox(100, 0, 0);
        TrackBox(0, 3, 5);
        var crossing = LanePoint("CrossingLine", 0, 1, 0, 12);
        crossing.PointA = Point(-3, 0, 12);
        crossing.PointB = Point(3, 0, 12);
        // Indices are created out of order, so the checks below only pass if the points come out
        // sorted by index.
        foreach (int i in new[] { 2, 0, 3, 1 })
        {
            LanePoint("BoundLine1", i, 2, 6, -6 + 4 * i);
        }
        foreach (int i in new[] { 5, 3, 4 })
        {
            // Index i lies at z = i, so once sorted the three points are at z 3, 4 and 5, matching
            // Vehicle(-6, 3 + i).
            LanePoint("RoadCenterLine1", i, 3, -6, i);
        }
        Tagged("Lamppost", -5, 0, 8).AddComponent<LightProperty>().status = LightStatus.Green;

        SceneRunner.Step(5);

        TrackBox box = data.frameData.TrackBoxs.Single();
        Assert.Equal(new[] { 4.5f, 2, 1.5f, 5 }, new[] { box.Length, box.Width, box.Height, box.Type });
        Assert.Equal(30, box.Heading, 3);
        AssertPoint(Vehicle(4, 10), new PointV2 { X = box.CenterPos.X, Y = box.CenterPos.Z });
        // The crossing line, bound line and road centre line must appear in that order, with the
        // types 1, 2 and 3 set on their points.
        Assert.Equal(new[] { 1, 2, 3 }, data.frameData.Lans.Select(l => l.Type));
        AssertPoint(Vehicle(-3, 12), data.frameData.Lans[0].Points[0]);
        AssertPoint(Vehicle(3, 12), data.frameData.Lans[0].Points[1]);
        for (int i = 0; i < 4; i++)
        {
            AssertPoint(Vehicle(6, -6 + 4 * i), data.frameData.Lans[1].Points[i]);
        }
        for (int i = 0; i < 3; i++)
        {
            AssertPoint(Vehicle(-6, 3 + i), data.frameData.Lans[2].Points[i]);
        }
        TrafficLight light = data.trafficLightInfo.LightInfo.Single();
        Assert.Equal((int)LightStatus.Green, light.Status);
        AssertPoint(Vehicle(-5, 8), new PointV2 { X = light.X, Y = light.Z });
    }

    [Fact]
    public void BevBoundLineThatWrapsPastIndexZeroIsOneRun()
    {
        Bev();
        // Indices 0 to 2 and 7 to 9 sit at z equal to their index; index 5 is placed 50 units to
        // the side and must not appear.
        foreach (int i in new[] { 0, 1, 2, 7, 8, 9 })
        {
            LanePoint("BoundLine3", i, 2, 5, i);
        }
        LanePoint("BoundLine3", 5, 2, 50, 5);
        SceneRunner.Step(5);
        Lane lane = data.frameData.Lans.Single();
        // Inverts Vehicle to recover the distance ahead: X = -dz - 1.5, so dz = -X - 1.5, and an X
        // of -3.5 gives 2. The expected 2, 1, 0, 9, 8, 7 is a single run that walks down through
        // index zero and wraps to the top indices.
        Assert.Equal(new float[] { 2, 1, 0, 9, 8, 7 }, lane.Points.Select(p => (float)System.Math.Round(-p.X - 1.5f, 3)));
    }

    FindObjectsInCameraAPA Apa()
    {
        var apa = Make<FindObjectsInCameraAPA>();
        apa.topAPACamera = TopCamera("apa", 20);
        apa.car = car;
        return apa;
    }

    static ParkProperty Park(float x, float z)
    {
        var park = Tagged("APAPark", x, 0, z).AddComponent<ParkProperty>();
        park.parkType = ParkType.Parallel;
        park.occupyStatus = ParkInfo.Types.OccupyStatus.Occupied;
        // Corners go round the slot, 1 either side in x and 2.5 in z, so corner 2 is (x + 1, z +
        // 2.5); for the slot at (4, 2) that is (5, 4.5).
        park.parkBound.AddRange(new[] { Point(x - 1, 0, z - 2.5f), Point(x + 1, 0, z - 2.5f), Point(x + 1, 0, z + 2.5f), Point(x - 1, 0, z + 2.5f) });
        return park;
    }

    [Fact]
    public void ApaListsTheSlotsInViewOnceOpenedAndNothingOnceClosed()
    {
        Apa();
        Park(4, 2);
        Park(60, 2);
        SceneRunner.Step(2);
        Assert.Empty(data.apaData.ApaParks);
        // Invoked by name through the singleton; after it only the slot at x 4 is expected, not
        // the one 60 units away.
        MonoBehaviourSingleton<SingletonManager>.Instance.InvokeMethod("OpenAPA");
        SceneRunner.Step(5);
        ParkInfo park = data.apaData.ApaParks.Single();
        Assert.Equal(ParkInfo.Types.TypePark.Parallel, park.ParkType);
        Assert.Equal(ParkInfo.Types.OccupyStatus.Occupied, park.Status);
        Assert.Equal(4, park.BoundingBoxs.Count);
        AssertPoint(Vehicle(5, 4.5f), new PointV2 { X = park.BoundingBoxs[2].X, Y = park.BoundingBoxs[2].Z });
        MonoBehaviourSingleton<SingletonManager>.Instance.InvokeMethod("CloseAPA");
        SceneRunner.Step(5);
        Assert.Empty(data.apaData.ApaParks);
    }

    static void Load(int level, System.Action done) => done();

    [Fact]
    public void SingletonManagerLeavesTheCompletionActionToTheHandler()
    {
        int done = 0;
        SceneRunner.Step(1);
        MonoBehaviourSingleton<SingletonManager>.Instance.AttachMethod((SingletonManager.callBack_two<int, System.Action>)Load);
        // done must end at exactly 1: the handler's own call is the only one, so any extra call by
        // the manager would fail the test.
        MonoBehaviourSingleton<SingletonManager>.Instance.InvokeMethod("Load", 3, () => done++);
        Assert.Equal(1, done);
    }

    [Fact]
    public void ResetGameSwitchesBetweenApaAndBev()
    {
        Bev();
        Apa();
        // One box near the car and one near the APA position; the slot also lies near (0, 0, 100).
        TrackBox(3, 0, 6);
        TrackBox(3, 0, 106);
        Park(2, 102);
        var reset = Make<ResetGame>();
        reset.car = car;
        reset.apaPosition = Point(0, 0, 100);
        reset.gameObjectsMasks.Add(new GameObject("mask"));
        reset.gameObjectsMasks[0].SetActive(false);
        SceneRunner.Step(5);
        Assert.True(reset.gameObjectsMasks[0].activeSelf);
        Assert.Single(data.frameData.TrackBoxs);

        reset.LoadAPAMap();
        SceneRunner.Step(5);
        Assert.Equal(new Vector3(0, 0, 100), car.position);
        Assert.Single(data.apaData.ApaParks);
        // Clearing the list and stepping again checks that BEV no longer refills it while the APA
        // map is loaded.
        data.frameData.TrackBoxs.Clear();
        SceneRunner.Step(5);
        Assert.Empty(data.frameData.TrackBoxs);

        reset.ResetScene();
        SceneRunner.Step(5);
        Assert.Equal(Vector3.zero, car.position);
        Assert.Empty(data.apaData.ApaParks);
        Assert.Single(data.frameData.TrackBoxs);
    }

    [Fact]
    public void Radar4DRecordsHitsWithTheirTypeAndSkipsStopObjects()
    {
        var radar = Make<Radar4D>("roof", car);
        radar.rayCount = 2000;
        // The wall tagged car is 1 thick at z 10, so its near face is at z 9.5; every recorded
        // point must lie on it, so no hit on the Stop wall behind the car may be kept.
        var wall = Tagged("car", 0, 0, 10).AddComponent<BoxCollider>();
        wall.size = new Vector3(60, 60, 1);
        Tagged("Stop", 0, 0, -10).AddComponent<BoxCollider>().size = new Vector3(60, 60, 1);
        SceneRunner.Step(5);
        var points = Singleton<ManageData>.instance.pointDatas;
        Assert.NotEmpty(points);
        Assert.All(points, p =>
        {
            Assert.Equal(9.5f, p.z, 3);
            Assert.Equal((int)eType.CAR, p.type);
        });
        Assert.Equal(points.Count, data.pointCloudV3Data.PointClouds.Count);
        Assert.All(data.pointCloudV3Data.PointClouds, p => Assert.Equal(9.5f, p.Coord.Z, 3));
    }

    [Fact]
    public void RadarSimulatorCastsItsGridOfRays()
    {
        var radar = Make<RadarSimulator>("lidar", car);
        radar.horizontalResolution = 36;
        radar.verticalResolution = 10;
        Tagged("floor", 0, -1, 0).AddComponent<BoxCollider>().size = new Vector3(1000, 1, 1000);
        SceneRunner.Step(40);
        // Written as 36 × 5: half of the 10 vertical rows for each of the 36 horizontal steps are
        // expected to hit the floor, whose top face is at y -0.5.
        Assert.Equal(36 * 5, data.pointCloudV3Data.PointClouds.Count);
        Assert.All(data.pointCloudV3Data.PointClouds, p => Assert.Equal(-0.5f, p.Coord.Y, 3));
    }
}
