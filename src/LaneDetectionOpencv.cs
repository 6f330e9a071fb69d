/*
 * Runs once at startup: reads inputTexture as a single-channel image, keeps pixels brighter than
 * 200, simplifies each outer contour to a polyline, logs its vertices, and draws the polylines in
 * white on black as this object's material texture.
 */
using System.Collections.Generic;
using OpenCVForUnity.CoreModule;
using OpenCVForUnity.ImgprocModule;
using OpenCVForUnity.UnityUtils;
using UnityEngine;

public class LaneDetectionOpencv : MonoBehaviour
{
    public Texture2D inputTexture;

    private void Start()
    {
        // Convert Texture2D to Mat
        Mat mat = new Mat(inputTexture.height, inputTexture.width, CvType.CV_8UC1);
        Utils.texture2DToMat(inputTexture, mat);

        // Threshold the image to detect white lines
        Mat thresholded = new Mat();
        // Pixels above 200 become 255 and all others 0, so only bright markings produce contours.
        Imgproc.threshold(mat, thresholded, 200, 255, Imgproc.THRESH_BINARY);

        // Find contours in the thresholded image
        Mat hierarchy = new Mat();
        List<MatOfPoint> contours = new List<MatOfPoint>();
        Imgproc.findContours(thresholded, contours, hierarchy, Imgproc.RETR_EXTERNAL, Imgproc.CHAIN_APPROX_SIMPLE);

        // Extract key points from contours
        List<List<Vector2>> lines = new List<List<Vector2>>();
        foreach (MatOfPoint contour in contours)
        {
            MatOfPoint2f contour2f = new MatOfPoint2f(contour.toArray());
            MatOfPoint2f approxCurve = new MatOfPoint2f();
            // Tolerance scales with contour length: a closed perimeter of 1000 pixels allows a 2
            // pixel deviation.
            double epsilon = 0.002 * Imgproc.arcLength(contour2f, true);
            Imgproc.approxPolyDP(contour2f, approxCurve, epsilon, true);

            // Convert the approxCurve points to Vector2 list
            if (Imgproc.contourArea(approxCurve) > 0)
            {
                // contourArea is unsigned here, so every contour with nonzero area passes;
                // flipping the N×1 point Mat vertically (flipCode 0) reverses its vertex order.
                Core.flip(approxCurve, approxCurve, 0);
                Debug.Log("!!!!!!!!!!!");
            }
            List<Vector2> line = new List<Vector2>();
            foreach (OpenCVForUnity.CoreModule.Point point in approxCurve.toArray())
            {
                line.Add(new Vector2((float)point.x, (float)point.y));
            }
            lines.Add(line);
           
        }
            foreach (var line in lines)
            {
                foreach (var point in line)
                {
                    // count is the number of vertices in this line and repeats for each of its
                    // points.
                    int count = line.Count;
                    Debug.Log(count + ": Key Point: " + point.ToString());
                }
            }
            // Draw the key points on the original image
            Mat output = new Mat(mat.size(), CvType.CV_8UC3, new Scalar(0, 0, 0));
            for (int i = 0; i < lines.Count; i++)
            {
                // Consecutive vertices are joined but the last is not joined back to the first, so
                // each contour is drawn open; a one-vertex line draws nothing.
                for (int j = 0; j < lines[i].Count - 1; j++)
                {
                    Imgproc.line(output,
                        new Point(lines[i][j].x, lines[i][j].y),
                        new Point(lines[i][j + 1].x, lines[i][j + 1].y),
                        new Scalar(255, 255, 255),
                        1);
                }
            }

            // Convert the output back to Texture2D for display
            Texture2D outputTexture = new Texture2D(output.cols(), output.rows(), TextureFormat.RGBA32, false);
            // The texture is sized from the Mat's columns and rows so the copy matches.
            Utils.matToTexture2D(output, outputTexture);

            // Apply the output texture to the material
            GetComponent<Renderer>().material.mainTexture = outputTexture;

    }
}
