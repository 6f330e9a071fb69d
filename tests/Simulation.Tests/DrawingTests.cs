/*
 * Checks what path, grid, trajectory and line-drawing components draw after stepping the scene, by
 * reading the debug lines, gizmos and GL vertices recorded in Drawn. Path tests share a
 * four-waypoint route and AssertPath, and gizmo tests call SceneRunner.DrawGizmos after stepping,
 * before reading the gizmos.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class DrawingTests : SceneTest
{
    static readonly Vector3[] route = { new Vector3(0, 0, 0), new Vector3(4, 0, 2), new Vector3(8, 0, -1), new Vector3(12, 0, 3) };

    static List<Transform> Waypoints() => route.Select(p => Point(p.x, p.y, p.z)).ToList();

    /// <summary>
    /// Requires exactly lines debug lines, all red with the given duration, joined end to start
    /// into one chain, with every point of through within 1e-4 of some line end.
    /// </summary>
    static void AssertPath(int lines, float duration, IEnumerable<Vector3> through)
    {
        Assert.Equal(lines, Drawn.debugLines.Count);
        Assert.All(Drawn.debugLines, l =>
        {
            Assert.Equal(Color.red, l.color);
            Assert.Equal(duration, l.duration);
        });
        for (int i = 1; i < lines; i++)
        {
            Assert.Equal(Drawn.debugLines[i - 1].end, Drawn.debugLines[i].start);
        }
        var points = Drawn.debugLines.SelectMany(l => new[] { l.start, l.end }).ToList();
        Assert.All(through, p => Assert.Contains(points, q => Vector3.Distance(p, q) < 1e-4f));
    }

    [Fact]
    public void PathSmoothingDrawsACurveThroughEveryWaypoint()
    {
        Make<PathSmoothing>().waypoints = Waypoints();
        SceneRunner.Step(1);
        AssertPath(32, 100, route);
    }

    [Fact]
    public void PathSmoothingTwoDrawsStraightOrCurvedSamples()
    {
        foreach (bool curved in new[] { false, true })
        {
            SceneRunner.Reset();
            var path = Make<PathSmoothingTwo>();
            path.useCurveFitting = curved;
            path.waypoints = Waypoints();
            SceneRunner.Step(1);
            // Reset clears the scene between the straight and curved runs, so each run's lines are
            // counted on their own.
            AssertPath(32, 10, route);
            Vector3 between = Drawn.debugLines[5].start;
            Assert.Equal(!curved, Vector3.Distance(between, Vector3.Lerp(route[0], route[1], 0.5f)) < 1e-4f);
        }
    }

    [Fact]
    public void PathSmoothingThreeFitsACurveOrAveragesEachWaypoint()
    {
        Make<PathSmoothingThree>().waypoints = Waypoints();
        SceneRunner.Step(1);
        AssertPath(32, 10, route);
        Assert.NotEqual(Vector3.Lerp(route[0], route[1], 0.5f), Drawn.debugLines[5].start);

        SceneRunner.Reset();
        var path = Make<PathSmoothingThree>();
        path.useCurveFitting = false;
        path.waypoints = Waypoints();
        SceneRunner.Step(1);
        // Without curve fitting only three lines join the four waypoints, and the second
        // waypoint's z of 2 is expected to come out between -1 and 1.5.
        Assert.Equal(3, Drawn.debugLines.Count);
        Assert.InRange(Drawn.debugLines[0].end.z, -1, 1.5f);
    }

    [Fact]
    public void PathSmoothingfourRedrawsWhenAWaypointMoves()
    {
        var path = Make<PathSmoothingfour>();
        path.waypoints = Waypoints();
        SceneRunner.Step(1);
        path.waypoints[2].position = new Vector3(8, 0, 6);
        // Clearing the recorded lines leaves only the next frame's redraw, whose duration 0 lasts
        // one frame and which must pass through the moved waypoint (8, 0, 6).
        Drawn.debugLines.Clear();
        SceneRunner.Step(1);
        AssertPath(32, 0, new[] { route[0], route[1], new Vector3(8, 0, 6), route[3] });
    }

    [Fact]
    public void GridMapDrawsItsBlueCubeGrid()
    {
        Make<GridMap>();
        SceneRunner.Step(1);
        SceneRunner.DrawGizmos();
        Assert.Equal(1000000, Drawn.gizmos.Count);
        Assert.All(new[] { Drawn.gizmos[0], Drawn.gizmos[999999] }, g =>
        {
            Assert.Equal("Cube", g.kind);
            Assert.Equal(Color.blue, g.color);
            Assert.Equal(Vector3.one, g.b);
        });
        // Only the first and last of the million gizmos are checked; the last cube sits at (999,
        // 0, 999).
        Assert.Equal(new Vector3(999, 0, 999), Drawn.gizmos[999999].a);
    }

    [Fact]
    public void DynamicTrajectoryGeneratorDrawsItsTrajectoryInRed()
    {
        Make<DynamicTrajectoryGenerator>().transforms.AddRange(new[] { Point(0, 0, 0), Point(20, 0, 0) });
        SceneRunner.Step(1);
        SceneRunner.DrawGizmos();
        // Two points 20 apart give two red lines meeting at their midpoint (10, 0, 0).
        Assert.Equal(new[] { Vector3.zero, new Vector3(10, 0, 0), new Vector3(10, 0, 0), new Vector3(20, 0, 0) }, Drawn.gizmos.SelectMany(g => new[] { g.a, g.b }));
        Assert.All(Drawn.gizmos, g => Assert.Equal(Color.red, g.color));
    }

    [Fact]
    public void LatticePlannerDrawsItsPointsAndTheOptimalSegment()
    {
        Make<LatticePlanner>();
        SceneRunner.Step(1);
        SceneRunner.DrawGizmos();
        Assert.Equal(121, Drawn.gizmos.Count(g => g.kind == "Sphere" && g.color == Color.red));
        var segment = Drawn.gizmos.Single(g => g.kind == "Line");
        Assert.Equal(Color.blue, segment.color);
        // Exactly one gizmo is a line, the blue segment from the origin to Vector3.forward, beside
        // 121 red spheres.
        Assert.Equal(new[] { Vector3.zero, Vector3.forward }, new[] { segment.a, segment.b });
    }

    [Fact]
    public void GuiDrawLineDrawsTheStrokeWhileTheButtonIsDown()
    {
        Make<GUIDrawLine>().lineMaterial = new Material(Shader.Find("Hidden/Internal-Colored"));
        Screen.width = 1000;
        Screen.height = 500;
        Event.Queue(EventType.MouseDown, new Vector3(100, 100));
        Event.Queue(EventType.MouseDrag, new Vector3(200, 100));
        Event.Queue(EventType.MouseDrag, new Vector3(300, 250));
        SceneRunner.Step(2);
        // Queued events reach OnGUI on a later dispatch, hence two steps; the pixels are divided
        // by the 1000 × 500 screen with y up, so (200, 100) gives (0.2, 0.2) and (300, 250) gives
        // (0.3, 0.5), the two drag points, while the mouse-down point is not among the vertices.
        Assert.Equal(new[] { new Vector3(0.2f, 0.2f, 0), new Vector3(0.3f, 0.5f, 0) }, Drawn.glVertices);
        Event.Queue(EventType.MouseUp, new Vector3(300, 250));
        SceneRunner.Step(2);
        // Once the button is released nothing is drawn.
        Assert.Empty(Drawn.glVertices);
    }
}
