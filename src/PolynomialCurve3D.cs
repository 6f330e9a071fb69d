/*
 * Fits a parametric curve through the horizontal (x, z) positions of the listed transforms. Each
 * point gets a parameter t spaced evenly in [0, 1]. Then x and z are fitted separately as
 * polynomials in t with Math.NET, and the curve is sampled 100 times into the line renderer at
 * height 0. All of this runs once in Start, so later moves of the transforms are not reflected.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

using MathNet.Numerics.LinearRegression;
using System;

public class PolynomialCurve3D : MonoBehaviour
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
            // Vector2.y holds the world z coordinate here.
            points[i] = new Vector2(pos.x, pos.z);
        }

        double[] tValues = GenerateTValues(points.Length);
        double[] xCoefficients = PolynomialFit(tValues, points.Select(p => (double)p.x).ToArray(), degree);
        double[] zCoefficients = PolynomialFit(tValues, points.Select(p => (double)p.y).ToArray(), degree);
        DrawCurve(xCoefficients, zCoefficients);
    }
    private double[] PolynomialFit(double[] tValues, double[] values, int degree)
    {
        return MathNet.Numerics.Fit.Polynomial(tValues, values, degree);
    }

    private double[] GenerateTValues(int count)
    {
        double[] tValues = new double[count];
        for (int i = 0; i < count; i++)
        {
            // Points are spaced evenly in t whatever their distance apart; for example, count 5
            // gives 0, 0.25, 0.5, 0.75 and 1.
            tValues[i] = i / ((double)count - 1);
        }
        return tValues;
    }

    private void DrawCurve(double[] xCoefficients, double[] yCoefficients)
    {
        int numPoints = 100;
        lineRenderer.positionCount = numPoints;

        for (int i = 0; i < numPoints; i++)
        {
            float t = i / (float)(numPoints - 1);
            float x = (float)EvaluatePolynomial(xCoefficients, t);
            float z = (float)EvaluatePolynomial(yCoefficients, t);

            lineRenderer.SetPosition(i, new Vector3(x, 0, z));
        }
    }

    private double EvaluatePolynomial(double[] coefficients, double t)
    {
        double result = 0;

        for (int i = 0; i < coefficients.Length; i++)
        {
            // Coefficients run from the constant term upward, as Fit.Polynomial returns them, so
            // index i pairs with t raised to i.
            result += coefficients[i] * Math.Pow(t, i);
        }

        return result;
    }
}
