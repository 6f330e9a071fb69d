/*
 * Fits a single polynomial z = f(x) by least squares through the horizontal positions of the
 * listed transforms. It then draws 100 samples of it on the line renderer at height 0, covering
 * the range between the smallest and largest x. This runs once in Start.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

using MathNet.Numerics.LinearRegression;
using System;

public class PolynomialRegression : MonoBehaviour
{
    public List<Transform> allPoint = new List<Transform>();
    public Vector2[] points;
    public int degree = 6;
    public LineRenderer lineRenderer;
    // Start is called before the first frame update

    void Start()
    {
        points = new Vector2[allPoint.Count];
        for (int i = 0; i < allPoint.Count; i++)
        {
            var pos = allPoint[i].position;
            // Vector2.y stores the world z coordinate, which the fit treats as the dependent
            // value.
            points[i] = new Vector2(pos.x, pos.z);
        }



        double[] coefficients = PolynomialFit(points, degree);
        DrawCurve(coefficients);
    }


    private double[] PolynomialFit(Vector2[] points, int degree)
    {
        double[] xValues = points.Select(p => (double)p.x).ToArray();
        double[] yValues = points.Select(p => (double)p.y).ToArray();

        // Fit.Polynomial returns degree + 1 coefficients, constant term first, which is the order
        // EvaluatePolynomial expects.
        return MathNet.Numerics.Fit.Polynomial(xValues, yValues, degree);
    }

    private double EvaluatePolynomial(double[] coefficients, double x)
    {
        double result = 0;

        for (int i = 0; i < coefficients.Length; i++)
        {
            result += coefficients[i] * Math.Pow(x, i);
        }

        return result;
    }

    private void DrawCurve(double[] coefficients)
    {
        int numPoints = 100;
        float xMin = points.Min(p => p.x);
        float xMax = points.Max(p => p.x);

        lineRenderer.positionCount = numPoints;

        for (int i = 0; i < numPoints; i++)
        {
            // Samples span the smallest to the largest x, so the curve is only drawn over the data
            // range; for example, x from -4 to 5 steps by 9/99, about 0.091.
            float x = Mathf.Lerp(xMin, xMax, i / (float)(numPoints - 1));
            float y = (float)EvaluatePolynomial(coefficients, x);
            lineRenderer.SetPosition(i, new Vector3(x, 0, y));
        }  
    }

}
