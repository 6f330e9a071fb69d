/*
 * Finds shapes in a texture and outlines each with its minimum-area rotated rectangle. The image
 * is thresholded, edge-detected and scanned for outer contours. Each rectangle's corners are then
 * drawn in green on the image and also spawned as UI marker objects under a parent. The annotated
 * image becomes this object's renderer texture, once, in Start.
 */
using OpenCVForUnity.CoreModule;
using OpenCVForUnity.ImgprocModule;
using OpenCVForUnity.UnityUtils;
using System.Collections.Generic;
using UnityEngine;

public class RectangleDetection : MonoBehaviour
{
    public Texture2D inputImage;
    public GameObject ParentOBJ;
    public GameObject PointOBJ;
    void Start()
    {
        Mat imgMat = new Mat(inputImage.height, inputImage.width, CvType.CV_8UC4);
        Utils.texture2DToMat(inputImage, imgMat);

        Mat gray = new Mat();
        Imgproc.cvtColor(imgMat, gray, Imgproc.COLOR_RGBA2GRAY);

        Mat thres = new Mat();
        // Pixels above 127 become 255 and the rest become 0, so Canny sees only hard black and
        // white borders.
        Imgproc.threshold(gray, thres, 127, 255, Imgproc.THRESH_BINARY);

        Mat edges = new Mat();
        Imgproc.Canny(thres, edges, 100, 200);

        List<MatOfPoint> contours = new List<MatOfPoint>();
        Mat hierarchy = new Mat();
        // RETR_EXTERNAL keeps only the outermost contours, so shapes nested inside others are not
        // outlined separately.
        Imgproc.findContours(edges, contours, hierarchy, Imgproc.RETR_EXTERNAL, Imgproc.CHAIN_APPROX_SIMPLE);

        HashSet<string> detectedRectangles = new HashSet<string>();

        foreach (MatOfPoint contour in contours)
        {
            RotatedRect rotatedRect = Imgproc.minAreaRect(new MatOfPoint2f(contour.toArray()));

            // Get the four corners of the rotated rectangle
            Point[] vertices = new Point[4];
            rotatedRect.points(vertices);

            for (int j = 0; j < 4; j++)
            {
                Imgproc.line(imgMat, vertices[j], vertices[(j + 1) % 4], new Scalar(0, 255, 0), 3);
                GameObject pointOBJ = Instantiate(PointOBJ, ParentOBJ.transform);
                RectTransform rec = pointOBJ.GetComponent<RectTransform>();
                // Image y grows downward while UI local y grows upward, hence the negation; pixel
                // coordinates are used directly as local units.
                rec.localPosition = new Vector3((float)vertices[j].x, -1 * (float)vertices[j].y, 0);
            }
            contour.release();
        }

        Texture2D texture = new Texture2D(imgMat.cols(), imgMat.rows(), TextureFormat.RGBA32, false);
        Utils.matToTexture2D(imgMat, texture);
        imgMat.release();
        gray.release();
        thres.release();
        edges.release();
        hierarchy.release();

        GetComponent<Renderer>().material.mainTexture = texture;
    }

}
