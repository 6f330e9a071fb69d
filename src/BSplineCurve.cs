/*
 * Projects the allPoint transforms onto the XZ plane at startup, fits one natural cubic spline per
 * axis over a shared parameter t, and samples both splines into the LineRenderer as a flat curve
 * at height 0.
 */
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.Interpolation;
using UnityEngine;

public class BSplineCurve : MonoBehaviour
{
    public List<Transform> allPoint = new List<Transform>();
    //控制点数组，这里存储的是三维点的X和Z坐标
    public Vector2[] points;
    //用于实际呈现的攻略线段
    public LineRenderer lineRenderer;


    void Start()
    {
        //把控制点赋值到攻略线段的顶点数组中
        points = new Vector2[allPoint.Count];
        for (int i =0;i<allPoint.Count;i++)
        {
            Vector3 point=allPoint[i].position;
            // The Vector2's y holds world Z; height is dropped here and drawn back as 0.
            points[i]= new Vector2(point.x,point.z);
        }

        // 生成T值
        double[] tValues = GenerateTValues(points.Length);
        // 分别对X和Y坐标进行忙值样条插值
        var splineX = CubicSpline.InterpolateNatural(tValues, points.Select(p => (double)p.x).ToArray());
        var splineY = CubicSpline.InterpolateNatural(tValues, points.Select(p => (double)p.y).ToArray());

        // 绘制忙值样条曲线
        DrawSpline(splineX, splineY);
    }

    double[] GenerateTValues(int count)
    {
        double[] tValues = new double[count];
        for (int i = 0; i < count; i++)
        {
            // Spaces parameters evenly over [0,1], e.g. 5 points give t = 0, 0.25, 0.5, 0.75, 1; a
            // single point gives 0.0/0, which is NaN.
            tValues[i] = (double)i / (count - 1);
        }
        return tValues;
    }

    void DrawSpline(MathNet.Numerics.Interpolation.IInterpolation splineX, MathNet.Numerics.Interpolation.IInterpolation splineY)
    {
        int segmentCount = 100;
        lineRenderer.positionCount = segmentCount;

        for (int i = 0; i < segmentCount; i++)
        {
            // 100 samples from t = 0 to t = 1 inclusive, so the first and last vertices land on
            // the first and last control points.
            double t = (double)i / (segmentCount - 1);
            float x = (float)splineX.Interpolate(t);
            float z = (float)splineY.Interpolate(t);
            lineRenderer.SetPosition(i, new Vector3(x, 0, z));
        }
    }
}
