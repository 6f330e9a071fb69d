/*
 * Draws a smooth line through the listed transforms once at start. Their world positions become
 * sample arrays, and natural cubic splines give y and z as functions of x. Then
 * numInterpolatedPoints evenly spaced x values between the first and last point are evaluated and
 * written to the line renderer, which afterwards gets its width and a sprite material.
 */
using System.Collections.Generic;
using UnityEngine;
using MathNet.Numerics.Interpolation;

public class PolynomialFittingExample : MonoBehaviour
{
    [SerializeField]
    private List<Transform> allPoints = new List<Transform>();

    [SerializeField]
    private int numInterpolatedPoints = 100;

    [SerializeField]
    private float lineWidth = 0.1f;

    [SerializeField]
    private LineRenderer lineRenderer;

    private void Start()
    {
        List<Vector3> dataPoints = ExtractDataPointsFromTransforms(allPoints);
        CubicSplineInterpolation(dataPoints);
        ConfigureLineRenderer();
    }

    private List<Vector3> ExtractDataPointsFromTransforms(List<Transform> transforms)
    {
        List<Vector3> dataPoints = new List<Vector3>();
        foreach (Transform transform in transforms)
        {
            dataPoints.Add(transform.position);
            // Only x and z of each point are logged.
            Debug.Log(transform.position.x.ToString() + "," + transform.position.z.ToString());
        }
        return dataPoints;
    }

    private void CubicSplineInterpolation(List<Vector3> dataPoints)
    {
        double[] xData = new double[dataPoints.Count];
        double[] yData = new double[dataPoints.Count];
        double[] zData = new double[dataPoints.Count];

        for (int i = 0; i < dataPoints.Count; i++)
        {
            xData[i] = dataPoints[i].x;
            yData[i] = dataPoints[i].y;
            zData[i] = dataPoints[i].z;
        }
        // Every spline uses x as its parameter, so the drawn line gives y and z as functions of
        // world x.
        var xInterpolation = CubicSpline.InterpolateNatural(xData, xData);
        var yInterpolation = CubicSpline.InterpolateNatural(xData, yData);
        var zInterpolation = CubicSpline.InterpolateNatural(xData, zData);

        // Sampling runs from the first listed point's x to the last one's, not from the smallest
        // to the largest x; for example, first x 2 and last x 8 with 100 samples step by 6/99,
        // about 0.061.
        double xStart = xData[0];
        double xEnd = xData[xData.Length - 1];
        List<Vector3> interpolatedPoints = new List<Vector3>();
        for (int i = 0; i < numInterpolatedPoints; i++)
        {
            // t runs from 0 to 1 inclusive, so the first and last samples land exactly on xStart
            // and xEnd.
            double t = (double)i / (numInterpolatedPoints - 1);
            double xInterpolated = xStart + t * (xEnd - xStart);
            double yInterpolated = yInterpolation.Interpolate(xInterpolated);
            double zInterpolated = zInterpolation.Interpolate(xInterpolated);

            interpolatedPoints.Add(new Vector3((float)xInterpolated, (float)yInterpolated, (float)zInterpolated));
        }

        lineRenderer.positionCount = interpolatedPoints.Count;
        lineRenderer.SetPositions(interpolatedPoints.ToArray());
    }

    private void ConfigureLineRenderer()
    {
        lineRenderer.startWidth = lineWidth;
        lineRenderer.endWidth = lineWidth;
        lineRenderer.useWorldSpace = true;
        // Shader.Find looks up the built-in sprite shader by name, and a new material instance is
        // created each time this runs.
        lineRenderer.material = new Material(Shader.Find("Sprites/Default"));
    }
}
