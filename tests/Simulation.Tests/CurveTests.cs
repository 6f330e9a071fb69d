/*
 * Checks the point lists that the curve and ellipse components hand to their LineRenderer after
 * one frame: sample counts, where samples land on the control points, and whether every point lies
 * on the expected curve or ellipse. Control points are Transforms made by Point, and Positions
 * reads the renderer's points back.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CurveTests : SceneTest
{
    /// <summary>
    /// Eight points on z = x² for x from 0 to 7, so a correct fit keeps every sample on that
    /// parabola and ends at (7, 0, 49).
    /// </summary>
    static Transform[] Parabola() => Enumerable.Range(0, 8).Select(x => Point(x, 0, x * x)).ToArray();

    [Fact]
    public void BSplineCurveDrawsAHundredPointsThroughTheControlPoints()
    {
        var curve = Make<BSplineCurve>();
        curve.lineRenderer = Make<LineRenderer>();
        curve.allPoint.AddRange(new[] { Point(0, 0, 0), Point(3, 0, 4), Point(6, 0, -2), Point(9, 0, 1) });
        SceneRunner.Step(1);
        Vector3[] line = Positions(curve.lineRenderer);
        Assert.Equal(100, line.Length);
        // With 100 samples over four control points, samples 0, 33, 66 and 99 must hit the control
        // points, so the curve passes through each one.
        for (int j = 0; j < 4; j++)
        {
            Assert.True(Vector3.Distance(curve.allPoint[j].position, line[j * 33]) < 1e-3f, line[j * 33].ToString());
        }
    }

    [Fact]
    public void PolynomialCurve3DFitsTheCurveThroughItsPoints()
    {
        var curve = Make<PolynomialCurve3D>();
        curve.lineRenderer = Make<LineRenderer>();
        curve.allPoint.AddRange(Parabola());
        SceneRunner.Step(1);
        Vector3[] line = Positions(curve.lineRenderer);
        Assert.Equal(100, line.Length);
        Assert.True(Vector3.Distance(new Vector3(7, 0, 49), line[99]) < 1e-2f);
        // Each sample must satisfy z = x² to one decimal; for example x = 3.5 needs z ≈ 12.25.
        Assert.All(line, p => Assert.Equal(p.x * p.x, p.z, 1));
    }

    [Fact]
    public void PolynomialRegressionFitsZAsAPolynomialOfX()
    {
        var curve = Make<PolynomialRegression>();
        curve.lineRenderer = Make<LineRenderer>();
        curve.allPoint.AddRange(Parabola());
        SceneRunner.Step(1);
        Vector3[] line = Positions(curve.lineRenderer);
        Assert.Equal(100, line.Length);
        Assert.Equal(0, line[0].x, 4);
        Assert.Equal(7, line[99].x, 4);
        Assert.All(line, p => Assert.Equal(p.x * p.x, p.z, 1));
    }

    [Fact]
    public void PolynomialFittingExampleInterpolatesThroughItsPoints()
    {
        var fit = Make<PolynomialFittingExample>();
        var line = Make<LineRenderer>();
        // Both fields are set by name through Set rather than assigned directly.
        Set(fit, "lineRenderer", line);
        Set(fit, "allPoints", new[] { Point(0, 0, 0), Point(1, 0, 1), Point(2, 0, 0), Point(3, 0, 1) }.ToList());
        SceneRunner.Step(1);
        Vector3[] points = Positions(line);
        Assert.Equal(100, points.Length);
        // Four points over 100 samples put sample 33 a third of the way along and sample 99 at the
        // end, which must equal (1, 0, 1) and (3, 0, 1).
        Assert.True(Vector3.Distance(new Vector3(1, 0, 1), points[33]) < 1e-4f);
        Assert.True(Vector3.Distance(new Vector3(3, 0, 1), points[99]) < 1e-4f);
        Assert.Equal(0.1f, line.startWidth);
        Assert.Equal("Sprites/Default", line.material.shader.name);
    }

    /// <summary>
    /// Undoes the Y rotation about the centre, then checks x²/xRadius² + z²/zRadius² = 1 to three
    /// decimals; a local point (5, 0, 0) with radii 5 and 3 gives exactly 1.
    /// </summary>
    static void AssertOnEllipse(Vector3[] points, float xRadius, float zRadius, float degrees, Vector3 center)
    {
        Assert.All(points, p =>
        {
            Vector3 local = Quaternion.Inverse(Quaternion.Euler(0, degrees, 0)) * (p - center);
            Assert.Equal(1, local.x * local.x / (xRadius * xRadius) + local.z * local.z / (zRadius * zRadius), 3);
        });
    }

    [Fact]
    public void EllipseRendererDrawsAClosedRotatedEllipse()
    {
        var ellipse = Make<EllipseRenderer>();
        ellipse.gameObject.AddComponent<LineRenderer>();
        ellipse.centerPosition = new Vector3(1, 0, 2);
        SceneRunner.Step(1);
        Vector3[] points = Positions(ellipse.GetComponent<LineRenderer>());
        Assert.Equal(51, points.Length);
        // 51 points with the first equal to the last make 50 segments that close the loop; the
        // ellipse sits at height 0.1, so its centre for the check is (1, 0.1, 2).
        Assert.True(Vector3.Distance(points[0], points[50]) < 1e-4f);
        Assert.All(points, p => Assert.Equal(0.1f, p.y, 5));
        AssertOnEllipse(points, 5, 3, 30, new Vector3(1, 0.1f, 2));
    }

    [Fact]
    public void RotatedEllipseRendererDrawsAClosedRotatedEllipse()
    {
        var ellipse = Make<RotatedEllipseRenderer>();
        ellipse.gameObject.AddComponent<LineRenderer>();
        SceneRunner.Step(1);
        Vector3[] points = Positions(ellipse.GetComponent<LineRenderer>());
        Assert.Equal(51, points.Length);
        Assert.True(Vector3.Distance(points[0], points[50]) < 1e-4f);
        AssertOnEllipse(points, 5, 3, 30, Vector3.zero);
    }

    [Fact]
    public void ArcRendererDrawsTheArcFromStartToEndAngle()
    {
        var arc = Make<ArcRenderer>();
        arc.gameObject.AddComponent<LineRenderer>();
        arc.startAngle = 30;
        arc.endAngle = 120;
        arc.rotationAngle = 45;
        SceneRunner.Step(1);
        Vector3[] points = Positions(arc.GetComponent<LineRenderer>());
        Assert.Equal(51, points.Length);
        AssertOnEllipse(points, 5, 3, 45, Vector3.zero);
        Quaternion r = Quaternion.Euler(0, 45, 0);
        // The angles are parametric: the first point is (5 cos 30°, 0, 3 sin 30°) ≈ (4.330, 0,
        // 1.5) before the 45° turn, not the point at a polar angle of 30°; the end point gets a
        // looser 1e-3 tolerance.
        Assert.True(Vector3.Distance(r * new Vector3(5 * Mathf.Cos(30 * Mathf.Deg2Rad), 0, 3 * Mathf.Sin(30 * Mathf.Deg2Rad)), points[0]) < 1e-4f);
        Assert.True(Vector3.Distance(r * new Vector3(5 * Mathf.Cos(120 * Mathf.Deg2Rad), 0, 3 * Mathf.Sin(120 * Mathf.Deg2Rad)), points[50]) < 1e-3f);
    }
}
