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
        Assert.True(Vector2.Distance(estimate, new Vector2(4, -3)) < 0.2f, estimate.ToString());
    }
}
