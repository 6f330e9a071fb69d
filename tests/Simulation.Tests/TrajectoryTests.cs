/*
 * Builds each trajectory or motion script on an empty scene and checks either its log lines or
 * where its transform ends up after a number of frames.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TrajectoryTests : SceneTest
{
    [Fact]
    public void DynamicTrajectoryGeneratorAddsAMidpointToEachLongSegment()
    {
        var generator = Make<DynamicTrajectoryGenerator>();
        generator.transforms.AddRange(new[] { Point(0, 0, 0), Point(20, 0, 0), Point(20, 0, 20) });
        SceneRunner.Step(1);
        Assert.Contains("Generated dynamic trajectory with 6 points.", logs);
    }

    [Fact]
    public void LatticePlannerConnectsEveryPairAndPicksTheShortest()
    {
        Make<LatticePlanner>();
        SceneRunner.Step(1);
        // 121 lattice points give 121 × 120 = 14520 ordered pairs; the shortest path is expected
        // to join the origin to (0, 0, 1).
        Assert.Equal(new[] { "Lattice points generated: 121", "Paths generated: 14520", "Optimal path: (0.00, 0.00, 0.00) to (0.00, 0.00, 1.00)" }, logs);
    }

    [Fact]
    public void LatticePathFollowerReachesTheLastPointAndStops()
    {
        var follower = Make<LatticePathFollower>();
        follower.transforms.AddRange(new[] { Point(0, 0, 0), Point(5, 0, 0), Point(5, 0, 5) });
        // 150 frames reach the end, then 30 more must leave the position unchanged and the
        // follower facing +z, the direction of the last segment.
        SceneRunner.Step(150);
        Vector3 end = follower.transform.position;
        SceneRunner.Step(30);
        Assert.True(Vector3.Distance(end, new Vector3(5, 0, 5)) < 0.1f, end.ToString());
        Assert.Equal(end, follower.transform.position);
        Assert.True(Vector3.Distance(Vector3.forward, follower.transform.forward) < 1e-4f, follower.transform.forward.ToString());
    }

    [Fact]
    public void LatticePathFollowerTurnsAtAWaypointAcrossALongFrameStep()
    {
        Application.targetFrameRate = 10;
        var follower = Make<LatticePathFollower>();
        follower.transforms.AddRange(new[] { Point(0, 0, 0), Point(4.3f, 0, 0), Point(4.3f, 0, 4.3f) });
        SceneRunner.Step(30);
        // The follower must still finish at the last point when the target frame rate is 10.
        Assert.True(Vector3.Distance(follower.transform.position, new Vector3(4.3f, 0, 4.3f)) < 0.1f, follower.transform.position.ToString());
    }

    [Fact]
    public void LatticePathFollowerWithOnePointDoesNotMove()
    {
        var follower = Make<LatticePathFollower>();
        follower.transform.position = new Vector3(1, 0, 1);
        follower.transforms.Add(Point(5, 0, 0));
        SceneRunner.Step(30);
        // With a single point there is no segment to follow, so the follower must stay where it
        // was placed.
        Assert.Equal(new Vector3(1, 0, 1), follower.transform.position);
    }

    [Fact]
    public void KinematicModelDrivesRoundACircle()
    {
        var model = Make<KinematicModel>();
        // Yaw rate v / L · tan δ for speed 5, wheelbase 2.5 and 30 degrees is about 1.155 rad/s,
        // giving a radius 5 / ω of about 4.33 with the centre on +x.
        float omega = 5 / 2.5f * Mathf.Tan(30 * Mathf.Deg2Rad);
        var centre = new Vector3(5 / omega, 0, 0);
        for (int i = 0; i < 6; i++)
        {
            Vector3 before = model.transform.position;
            SceneRunner.Step(1);
            Assert.True(Vector3.Dot((model.transform.position - before).normalized, model.transform.forward) > 0.999f);
            SceneRunner.Step(49);
            Assert.InRange(Vector3.Distance(model.transform.position, centre), 5 / omega - 0.1f, 5 / omega + 0.1f);
        }
        // The test counts each frame as 1/60 s, so 300 frames are 5 s and the yaw should reach ω ·
        // 5 rad, about 330.8 degrees.
        Assert.InRange(Mathf.DeltaAngle(model.transform.eulerAngles.y, 300 * omega / 60 * Mathf.Rad2Deg), -0.1f, 0.1f);
    }
}
