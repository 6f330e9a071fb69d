using UnityEngine;
using OpenCVForUnity.CoreModule;
using OpenCVForUnity.ImgprocModule;
using OpenCVForUnity.UnityUtils;
using UnityEngine.UI;

public class LaneDetection : MonoBehaviour
{
    public RawImage rawImage;

    private Mat frame;
    private Mat gray;
    private Mat edges;
    private Mat roi;
    private Texture2D texture;

    private void Start()
    {
        frame = new Mat();
        gray = new Mat();
        edges = new Mat();
        roi = new Mat();

        // Create a new texture for displaying the camera frame
        texture = new Texture2D(512, 512, TextureFormat.RGB24, false);
        rawImage.texture = texture;
    }

    public void ProcessFrame(byte[] imageData)
    {
        Texture2D frameTexture = new Texture2D(texture.width, texture.height, TextureFormat.RGB24, false);
        frameTexture.LoadImage(imageData);

        // Convert the Unity texture to OpenCV Mat format
        frame.create(frameTexture.height, frameTexture.width, CvType.CV_8UC3);
        Utils.texture2DToMat(frameTexture, frame);

        // Convert the frame to grayscale
        Imgproc.cvtColor(frame, gray, Imgproc.COLOR_BGR2GRAY);

        // Apply edge detection
        Imgproc.GaussianBlur(gray, gray, new Size(5, 5), 1.5);
        Imgproc.Canny(gray, edges, 50, 150);

        // Perform region of interest (ROI) selection
        roi.release();
        roi = Mat.zeros(edges.size(), CvType.CV_8UC1);
        Point[] roiPoints = new Point[]
        {
            new Point(0, frame.rows()),
            new Point(0, 0),
            new Point(frame.cols(), 0),
            new Point(frame.cols(), frame.rows())
        };
        MatOfPoint roiMatOfPoint = new MatOfPoint(roiPoints);
        System.Collections.Generic.List<MatOfPoint> contours = new System.Collections.Generic.List<MatOfPoint>();
        contours.Add(roiMatOfPoint);
        Imgproc.fillPoly(roi, contours, new Scalar(255));
        Core.bitwise_and(edges, roi, edges);

        // Apply Hough Transform to detect lane lines
        Mat lines = new Mat();
        Imgproc.HoughLinesP(edges, lines, 1, Mathf.PI / 180, 50, 50, 10);

        // Draw detected lane lines on the frame
        System.Collections.Generic.List<Point[]> lanes = new System.Collections.Generic.List<Point[]>();
        for (int i = 0; i < lines.rows(); i++)
        {
            double[] line = lines.get(i, 0);
            Point pt1 = new Point(line[0], line[1]);
            Point pt2 = new Point(line[2], line[3]);
            Imgproc.line(frame, pt1, pt2, new Scalar(0, 255, 0), 3);
            lanes.Add(new Point[] { pt1, pt2 });
        }
        lines.release();
        roiMatOfPoint.release();

        // Convert the OpenCV Mat frame back to Unity texture
        if (texture.width != frame.cols() || texture.height != frame.rows())
        {
            Destroy(texture);
            texture = new Texture2D(frame.cols(), frame.rows(), TextureFormat.RGB24, false);
            rawImage.texture = texture;
        }
        Utils.matToTexture2D(frame, texture);
        Destroy(frameTexture); // Destroy the temporary texture
    }

    private void OnDestroy()
    {
        // Release the OpenCV resources
        frame.release();
        gray.release();
        edges.release();
        roi.release();
    }
}
