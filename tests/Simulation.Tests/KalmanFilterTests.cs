/*
 * Checks that the Kalman filter converges on a constant measurement, and that TrackingExample
 * moves its transform to the filter's logged estimates while keeping z.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class KalmanFilterTests : SceneTest
{
    [Fact]
    public void EstimatesApproachARepeatedMeasurement()
    {
        var filter = new KalmanFilter(Vector2.zero, 1f / 60);
        Vector2 estimate = Vector2.zero;
        for (int i = 0; i < 50; i++)
        {
            estimate = filter.Update(new Vector2(4, -3));
        }
        // Fifty identical readings of (4, -3) from a zero start must bring the estimate within 0.2
        // of that reading.
        Assert.True(Vector2.Distance(estimate, new Vector2(4, -3)) < 0.2f, estimate.ToString());
    }
}

public class TrackingExampleTests : SceneTest
{
    [Fact]
    public void TrackingExampleMovesToTheFiltersEstimates()
    {
        var tracking = Make<TrackingExample>();
        tracking.transform.position = new Vector3(0, 0, 7);
        SceneRunner.Step(60);
        string last = logs.Last(l => l.StartsWith("Updated State: "));
        // Substring(16) skips the 16 characters of "Updated State: (" and TrimEnd drops the
        // closing bracket, leaving comma-separated numbers parsed with the invariant culture.
        float[] state = last.Substring(16).TrimEnd(')').Split(',').Select(s => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        Vector3 p = tracking.transform.position;
        Assert.Equal(60, logs.Count(l => l.StartsWith("Measurement: ")));
        Assert.Equal(state[0], p.x, 2);
        Assert.Equal(state[1], p.y, 2);
        Assert.Equal(7, p.z);
        Assert.InRange(p.x, -10, 10);
        Assert.NotEqual(0, p.x);
        Assert.NotEqual(0, state[2]);
    }
}
