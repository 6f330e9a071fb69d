/*
 * Runs once at startup: converts inputTexture to a Mat, takes grayscale and Canny edges, finds
 * outer contours, logs every contour point, then draws all contours in green on a black image and
 * sets that image as this object's renderer texture.
 */
using System;
using System.Collections.Generic;
using OpenCVForUnity.CoreModule;
using OpenCVForUnity.ImgprocModule;
using OpenCVForUnity.UnityUtils;
using UnityEngine;

public class ContourDetection : MonoBehaviour
{
    public Texture2D inputTexture;
    private Texture2D outputTexture;

    private void Start()
    {
        // Convert Texture2D to Mat
        Mat inputMat = new Mat(inputTexture.height, inputTexture.width, CvType.CV_8UC3);
        Utils.texture2DToMat(inputTexture, inputMat);

        // Convert to grayscale
        Mat grayMat = new Mat();
        Imgproc.cvtColor(inputMat, grayMat, Imgproc.COLOR_BGR2GRAY);

        // Apply edge detection
        Mat edgeMat = new Mat();
        // Canny keeps gradients above 150 as edges and those between 50 and 150 only when
        // connected to a strong edge.
        Imgproc.Canny(grayMat, edgeMat, 50, 150);

        // Find contours
        List<MatOfPoint> contours = new List<MatOfPoint>();
        Mat hierarchy = new Mat();
        // Only outer contours of the edge map are kept, with straight runs compressed to their end
        // points.
        Imgproc.findContours(edgeMat, contours, hierarchy, Imgproc.RETR_EXTERNAL, Imgproc.CHAIN_APPROX_SIMPLE);

        // Print contour points
        for (int i = 0; i < contours.Count; i++)
        {
            OpenCVForUnity.CoreModule.Point[] points = contours[i].toArray();
            Debug.Log(string.Format("Contour {0}:", i));
            foreach (OpenCVForUnity.CoreModule.Point point in points)
            {
                Debug.Log(string.Format("({0}, {1})", point.x, point.y));
            }
        }

        // Draw contours
        Mat outputMat = Mat.zeros(inputMat.size(), CvType.CV_8UC3);
        // Index -1 draws every contour, with a line thickness of 2 pixels.
        Imgproc.drawContours(outputMat, contours, -1, new Scalar(0, 255, 0), 2);

        // Convert Mat back to Texture2D
        outputTexture = new Texture2D(outputMat.cols(), outputMat.rows(), TextureFormat.RGB24, false);
        // The texture is sized from the Mat's columns and rows so the copy matches its width and
        // height.
        Utils.matToTexture2D(outputMat, outputTexture);

        // Apply the output texture to the material
        GetComponent<Renderer>().material.mainTexture = outputTexture;
    }
}
