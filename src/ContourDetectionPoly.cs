/*
 * A coroutine starts after one second and then repeats roughly every 15 ms, copying
 * sourceRenderTexture into a reused Texture2D, running grayscale, Canny and outer-contour
 * detection, and simplifying each contour to a polygon with approxPolyDP. The polygon vertices
 * become Lane entries in radarData, Y negated, together with the car's current speed. Each
 * detection runs while holding the static _lockObjectLane, so a reader taking the same lock does
 * not see a half-rebuilt Lans list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using OpenCVForUnity.CoreModule;
using OpenCVForUnity.ImgprocModule;
using OpenCVForUnity.UnityUtils;
using Simulation.Data;
using UnityEngine;
using UnityEngine.UI;

public class ContourDetectionPoly : MonoBehaviour
{
    /// <summary>
    /// In pixels; a larger value gives fewer polygon vertices.
    /// </summary>
    public float epsilon = 5f; // Maximum distance between the original curve and the approximation curve

    public RenderTexture sourceRenderTexture;
    public Texture2D inputTexture;
    private Texture2D texture2D;
    /// <summary>
    /// Static, so every instance and any other class share this one lock.
    /// </summary>
    public static object _lockObjectLane = new object();
    private List<Point[]> allLines = new List<Point[]>();
    public GameObject ParentOBJ;
    public GameObject PointOBJ;
    public RawImage rawImage;
    public PrometeoCarController prometeoCar;
    public FrameData radarData = new FrameData();
    private void Start()
    {
        // Allocated once at the render texture's size and overwritten in place by every
        // conversion, so no new texture is created per frame.
        texture2D = new Texture2D(sourceRenderTexture.width, sourceRenderTexture.height, TextureFormat.ARGB32, false);
        StartCoroutine("UpdateDetection");
    }




    void DetectContours()
    {
        // inputTexture ends up referring to the shared texture2D, not a copy.
        inputTexture = ConvertRenderTextureToTexture2D(sourceRenderTexture);
        rawImage.texture = inputTexture;
        // 将 Texture2D 转换为 Mat
        Mat inputMat = new Mat(inputTexture.height, inputTexture.width, CvType.CV_8UC3);
        Utils.texture2DToMat(inputTexture, inputMat);

        // 转换为灰度图像
        Mat grayMat = new Mat();
        Imgproc.cvtColor(inputMat, grayMat, Imgproc.COLOR_BGR2GRAY);

        // 应用边缘检测
        Mat edgeMat = new Mat();
        Imgproc.Canny(grayMat, edgeMat, 50, 150);

        // 查找轮廓
        List<MatOfPoint> contours = new List<MatOfPoint>();
        Mat hierarchy = new Mat();
        Imgproc.findContours(edgeMat, contours, hierarchy, Imgproc.RETR_EXTERNAL, Imgproc.CHAIN_APPROX_SIMPLE);

        // 预处理轮廓以去除噪声
        allLines.Clear();
        for (int i = 0; i < contours.Count; i++)
        {
            // 使用多边形近似简化轮廓
            MatOfPoint2f contour2f = new MatOfPoint2f(contours[i].toArray());
            MatOfPoint2f approxCurve = new MatOfPoint2f();
            // Closed is true, so the contour is treated as a loop and its first and last points
            // can both be kept.
            Imgproc.approxPolyDP(contour2f, approxCurve, epsilon, true);

            // 转换回 MatOfPoint
            MatOfPoint approxContour = new MatOfPoint(approxCurve.toArray());
            Point[] points = approxContour.toArray();
            allLines.Add(points);
            // Native Mats are freed every pass because detection repeats many times per second.
            contours[i].release();
            contour2f.release();
            approxCurve.release();
            approxContour.release();
        }
        inputMat.release();
        grayMat.release();
        edgeMat.release();
        hierarchy.release();
        ShowPoints(allLines);
    }

    void ShowPoints(List<Point[]> allLines)
    {


        // Cleared first so each detection replaces the previous lanes rather than appending to
        // them.
        radarData.Lans.Clear();
        for (int i = 0; i < allLines.Count; i++)
        {
            var lane = new Lane();
            lane.Type = 0;
            for (int j = 0; j < allLines[i].Length; j++)
            {
                var point = new Simulation.Data.PointV2();
                point.X = (float)allLines[i][j].x;
                // Image rows grow downward; negating turns them into an upward axis, e.g. pixel
                // (120, 40) becomes (120, -40).
                point.Y = -1 * (float)allLines[i][j].y;
                lane.Points.Add(point);
            }
             if(lane!=null) 
                radarData.Lans.Add(lane);
        }
        // Speed is copied at the same moment as the lanes, inside the same lock.
        radarData.Speed = prometeoCar.Speed;
        
    }


    IEnumerator UpdateDetection()
    {
        yield return new WaitForSeconds(1);
        while (true)
        {
            // The real interval is at least one frame, since coroutine waits resume only between
            // frames.
            yield return new WaitForSeconds(0.015f);
            // The coroutine runs on the main thread, so this lock only orders work against other
            // threads using the same object.
            lock (_lockObjectLane)
            {
                DetectContours();
            }
        }
    }

    // Convert a RenderTexture to Texture2D
    Texture2D ConvertRenderTextureToTexture2D(RenderTexture rt)
    {

        RenderTexture currentRT = RenderTexture.active;
        RenderTexture.active = rt;
        texture2D.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        texture2D.Apply();

        RenderTexture.active = currentRT;
        if (texture2D == null)
        {
            Debug.LogError("Texture2D is null after conversion.");
        }
        return texture2D;
    }
    /// <summary>
    /// Greedy clustering: each point not yet merged gathers the later unmerged points within
    /// mergeDistance of itself, not of the cluster's centre, and is replaced by their average.
    /// Example with distance 2: (0,0), (1,0), (5,0) become (0.5,0) and (5,0).
    /// </summary>
    private List<Point> MergePoints(List<Point> points, float mergeDistance)
    {
        List<Point> mergedPoints = new List<Point>();
        bool[] merged = new bool[points.Count];

        for (int i = 0; i < points.Count; i++)
        {
            if (merged[i]) continue;

            // 创建当前点的簇
            List<Point> cluster = new List<Point> { points[i] };

            // 查找范围内的所有点，并加入簇中
            for (int j = i + 1; j < points.Count; j++)
            {
                if (!merged[j] && UnityEngine.Vector2.Distance(new UnityEngine.Vector2((float)points[i].x, (float)points[i].y), new UnityEngine.Vector2((float)points[j].x, (float)points[j].y)) <= mergeDistance)
                {
                    cluster.Add(points[j]);
                    merged[j] = true;
                }
            }

            // 计算簇的中心
            Point mergeCenter = new Point(0, 0);
            foreach (var p in cluster)
            {
                mergeCenter += p;
            }
            mergeCenter /= cluster.Count;

            // 将中心添加到合并后的点列表中
            mergedPoints.Add(mergeCenter);
            merged[i] = true;
        }

        return mergedPoints;
    }
}
