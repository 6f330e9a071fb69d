/*
 * Runs each small point utility for one frame and checks what it logs, where it moves transforms,
 * or what it writes to disk. SortPoints output is parsed back into vectors so its order can be
 * checked by angle.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class PointsTests : SceneTest
{
    /// <summary>
    /// Strips the brackets and reads components with the invariant culture, so "(0.15, 0.00)"
    /// becomes (0.15, 0, 0); a missing z is taken as 0.
    /// </summary>
    static Vector3 Parse(string text)
    {
        float[] v = text.Trim('(', ')').Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
        return new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0);
    }

    [Fact]
    public void MergeClosePointsLogsTheMeanOfEachCluster()
    {
        var merge = Make<MergeClosePoints>();
        merge.points = new List<Vector2> { new Vector2(0, 0), new Vector2(0.3f, 0), new Vector2(5, 5), new Vector2(5.2f, 5) };
        SceneRunner.Step(1);
        // The pairs (0, 0), (0.3, 0) and (5, 5), (5.2, 5) each collapse to their mean: 0.15 and
        // 5.10 in x.
        Assert.Equal(new[] { "(0.15, 0.00)", "(5.10, 5.00)" }, logs);
    }

    [Fact]
    public void SortPointsLogsThePointsByAngleRoundTheirCentroid()
    {
        Make<SortPoints>();
        SceneRunner.Step(1);
        var points = logs.Select(Parse).ToList();
        Vector3 centroid = points.Aggregate(Vector3.zero, (a, p) => a + p) / points.Count;
        var angles = points.Select(p => Math.Atan2(p.z - centroid.z, p.x - centroid.x)).ToList();
        Assert.Equal(9, points.Count);
        // Each point's angle about the centroid must already be ascending in log order.
        Assert.Equal(angles.OrderBy(a => a), angles);
    }

    [Fact]
    public void GetPostionsLogsEachPosition()
    {
        var get = Make<GetPostions>();
        get.transforms.Add(Point(1, 2, 3));
        get.transforms.Add(Point(-4, 0, 5.5f));
        SceneRunner.Step(1);
        Assert.Equal(new[] { "(1.00, 2.00, 3.00)", "(-4.00, 0.00, 5.50)" }, logs);
    }

    [Fact]
    public void PointOffsetMovesThePointsByTheCarOffsetAndTheCarToTheOrigin()
    {
        var offset = Make<PointOffset>();
        offset.targetCar = Point(10, 0, 20, "car");
        offset.transforms.Add(Point(12, 1, 25));
        SceneRunner.Step(1);
        Assert.Equal(Vector3.zero, offset.targetCar.position);
        // The point keeps its offset from the car: (12, 1, 25) minus (10, 0, 20) is (2, 1, 5).
        Assert.Equal(new Vector3(2, 1, 5), offset.transforms[0].position);
    }

    [Fact]
    public void WriteToFileWritesTheHeaderThenAppendsPositions()
    {
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(Path.Combine(dir, "Assets", "Data"));
        string cwd = Environment.CurrentDirectory;
        // The output path is relative, so the working directory is switched to a temp folder
        // holding Assets/Data and restored in finally.
        Environment.CurrentDirectory = dir;
        try
        {
            for (int run = 0; run < 2; run++)
            {
                SceneRunner.Reset();
                Make<WriteToFile>().transforms.Add(Point(1, 2, 3));
                SceneRunner.Step(1);
            }
            // After two fresh runs the file must hold the two header lines and a single position
            // line.
            Assert.Equal(new[] { "Hello, this is some data!", "This is another line of data.", "(1.00, 2.00, 3.00)" }, File.ReadAllLines("Assets/Data/Output.txt"));
        }
        finally
        {
            Environment.CurrentDirectory = cwd;
            Directory.Delete(dir, true);
        }
    }
}
