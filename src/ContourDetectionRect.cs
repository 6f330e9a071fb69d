/*
 * Runs once at startup to outline shapes found in the input texture. The texture becomes an OpenCV
 * Mat, which is grayscaled and passed through Canny edge detection, and the outer contours are
 * extracted. Each contour whose minimum-area rotated rectangle passes IsRectangle has its four
 * corners drawn in green on a black mask and marked with PointOBJ copies under ParentOBJ. Any
 * other contour is simplified with approxPolyDP at tolerance epsilon, and each of its vertices is
 * marked. The mask then becomes the renderer's main texture. IsRectangle measures each corner in
 * degrees with GetAngle.
 */
using OpenCVForUnity.CoreModule;
using OpenCVForUnity.ImgprocModule;
using OpenCVForUnity.UnityUtils;
using System.Collections.Generic;
using UnityEngine;

public class ContourDetectionRect : MonoBehaviour
{
    public Texture2D inputTexture;
    /// <summary>
    /// Maximum distance in pixels allowed between a contour and its simplified polygon in
    /// approxPolyDP; a larger value gives fewer vertices.
    /// </summary>
    public float epsilon = 5f; // 對於多邊形 0.5~1 之間的值較為合適
    Texture2D outputTexture;
    public GameObject ParentOBJ;
    public GameObject PointOBJ;
    HashSet<string> uniquePoints = new HashSet<string>();
    void Start()
    {

        // Rows come from the height and columns from the width, the order OpenCV Mats use.
        Mat rgbaMat = new Mat(inputTexture.height, inputTexture.width, CvType.CV_8UC3);
        Utils.texture2DToMat(inputTexture, rgbaMat);

        Mat grayMat = new Mat();
        Imgproc.cvtColor(rgbaMat, grayMat, Imgproc.COLOR_BGR2GRAY);

        Mat edges = new Mat();
        // Gradients above 150 start edges, and gradients between 50 and 150 are kept only where
        // they connect to such an edge.
        Imgproc.Canny(grayMat, edges, 50, 150);

        List<MatOfPoint> contours = new List<MatOfPoint>();
        Mat hierarchy = new Mat();
        // RETR_EXTERNAL keeps only outermost contours, so outlines of holes inside a shape are
        // skipped; CHAIN_APPROX_SIMPLE stores straight runs as their endpoints.
        Imgproc.findContours(edges, contours, hierarchy, Imgproc.RETR_EXTERNAL, Imgproc.CHAIN_APPROX_SIMPLE);
        // All-black canvas the size of the input, so the output texture shows only the rectangle
        // outlines drawn below.
        Mat mask = Mat.zeros(rgbaMat.size(), CvType.CV_8UC3);

        foreach (MatOfPoint contour in contours)
        {

            MatOfPoint2f cnt2f = new MatOfPoint2f(contour.toArray());

            // 获取最小的旋转矩形
            var rect = Imgproc.minAreaRect(cnt2f);
            Point[] vertices = new Point[4];
            rect.points(vertices);

            // 检查是否为矩形
            if (IsRectangle(vertices))
            {
                for (int j = 0; j < 4; j++)
                {
                    // The modulo closes the outline: when j is 3 the line runs from vertex 3 back
                    // to vertex 0.
                    Imgproc.line(mask, vertices[j], vertices[(j + 1) % 4], new Scalar(0, 255, 0), 3);
                    var point = Instantiate(PointOBJ, this.ParentOBJ.transform);
                    // Image rows grow downward while local UI y grows upward, so y is negated;
                    // pixel (120, 40) becomes local position (120, -40, 0) under ParentOBJ.
                    point.GetComponent<RectTransform>().localPosition = new Vector3((float)vertices[j].x, (float)vertices[j].y * -1, 0);
                }
            }
            else
            {
                MatOfPoint2f approx = new MatOfPoint2f();
                MatOfPoint2f temp = new MatOfPoint2f(contour.toArray());
                // closed is true, so the contour is treated as a loop and its last point joins its
                // first.
                Imgproc.approxPolyDP(temp, approx, epsilon, true);
                MatOfPoint points = new MatOfPoint(approx.toArray());
                foreach (var point in points.toArray())
                {
                    var pointOBJ = Instantiate(PointOBJ, this.ParentOBJ.transform);
                    pointOBJ.GetComponent<RectTransform>().localPosition = new Vector3((float)point.x, (float)point.y * -1, 0);
                }
            }
        }

        // Width is the Mat's column count and height its row count; no mipmaps are built.
        outputTexture = new Texture2D(mask.cols(), mask.rows(), TextureFormat.RGB24, false);

        Utils.matToTexture2D(mask, outputTexture);
        // 輸出輪廓
        GetComponent<Renderer>().material.mainTexture = outputTexture;
    }
    /// <summary>
    /// Returns true only when there are exactly four vertices and each corner angle, taken at the
    /// middle of three consecutive vertices in cyclic order, is approximately 90 degrees after the
    /// cast to float.
    /// </summary>
    bool IsRectangle(Point[] vertices)
    {
        if (vertices.Length != 4)
            return false;

        // 计算相邻边的角度
        double angle1 = GetAngle(vertices[0], vertices[1], vertices[2]);
        double angle2 = GetAngle(vertices[1], vertices[2], vertices[3]);
        double angle3 = GetAngle(vertices[2], vertices[3], vertices[0]);
        double angle4 = GetAngle(vertices[3], vertices[0], vertices[1]);

        // 检查是否接近90度
        return Mathf.Approximately((float)angle1, 90f) &&
               Mathf.Approximately((float)angle2, 90f) &&
               Mathf.Approximately((float)angle3, 90f) &&
               Mathf.Approximately((float)angle4, 90f);
    }

    /// <summary>
    /// Angle at pt0 between the rays toward pt1 and pt2: acos of the dot product over the product
    /// of the lengths, converted to degrees in 0..180. With pt0 (0,0), pt1 (1,0) and pt2 (0,1) the
    /// dot product is 0 and the result is 90. If pt1 or pt2 equals pt0, the result is NaN, which
    /// never approximates 90.
    /// </summary>
    double GetAngle(Point pt1, Point pt0, Point pt2)
    {
        double dx1 = pt1.x - pt0.x;
        double dy1 = pt1.y - pt0.y;
        double dx2 = pt2.x - pt0.x;
        double dy2 = pt2.y - pt0.y;

        double dotProduct = dx1 * dx2 + dy1 * dy2;
        double magnitudes = Mathf.Sqrt((float)((dx1 * dx1 + dy1 * dy1) * (dx2 * dx2 + dy2 * dy2)));

        return Mathf.Acos((float)(dotProduct / magnitudes)) * 180 / Mathf.PI;
    }
}
