/*
 * Finds the centroid of each outer blob in a grayscale texture at startup and logs it in pixel
 * coordinates. FindCircleCenters clears circleCenters and refills it with one centre per contour.
 * PixelToWorldCoordinates maps such a pixel onto the target RectTransform, placing the image
 * centre at the rect's local origin.
 */
using System.Collections.Generic;
using OpenCVForUnity.CoreModule;
using OpenCVForUnity.ImgprocModule;
using UnityEngine;
using UnityEngine.UI;
using OpenCVForUnity;
using OpenCVForUnity.UnityUtils;

public class CircleDetection : MonoBehaviour
{
    public Texture2D sourceTexture;
    public List<Vector2> circleCenters= new List<Vector2>();
    public GameObject targetObject; // 目标画布 GameObject

    void Start()
    {
        FindCircleCenters();
        // 打印什么都可以看看
        foreach (var center in circleCenters)
        {
            Debug.Log("Circle Center (Pixel Coordinates): " + center);
        }
    }

    void FindCircleCenters()
    {
        if (sourceTexture == null)
        {
            Debug.LogError("Source texture not assigned.");
            return;
        }

        // 创建源图像的Mat对象
        Mat sourceMat = new Mat(sourceTexture.height, sourceTexture.width, CvType.CV_8UC1);
        // 将源图像的Texture2D转换为Mat对象
        Utils.texture2DToMat(sourceTexture, sourceMat);
        // 对图像进行阈值处理
        Imgproc.threshold(sourceMat, sourceMat, 127, 255, Imgproc.THRESH_BINARY);
        // 获取轮廓
        List<MatOfPoint> contours = new List<MatOfPoint>();
        Mat hierarchy = new Mat();
        // Threshold 127 makes brighter pixels 255 and the rest 0. Only the outermost contours are
        // kept, so holes and nested shapes add no centres.
        Imgproc.findContours(sourceMat, contours, hierarchy, Imgproc.RETR_EXTERNAL, Imgproc.CHAIN_APPROX_SIMPLE);

        // 存储所有圆心
        circleCenters.Clear();

        // 遍历所有轮廓，计算它们的中心点
        foreach (var contour in contours)
        {
            Moments moments = Imgproc.moments(contour);
            // m00 is the contour area, so a point or line contour is skipped to avoid dividing by
            // zero. For example, m10 1050 and m00 100 give cx 10, truncated to an int.
            if (moments.m00 != 0)
            {
                int cx = (int)(moments.m10 / moments.m00);
                int cy = (int)(moments.m01 / moments.m00);
                circleCenters.Add(new Vector2(cx, cy));
            }
        }
    }

    Vector2 PixelToWorldCoordinates(Vector2 pixelCoords)
    {
        RectTransform canvasRectTransform = targetObject.GetComponent<RectTransform>();
        Vector2 imageSize = new Vector2(sourceTexture.width, sourceTexture.height);
        Vector2 canvasSize = canvasRectTransform.sizeDelta;

        // 将像素坐标转换为画布上的坐标
        Vector2 normalizedPoint = new Vector2(pixelCoords.x / imageSize.x, pixelCoords.y / imageSize.y);
        // Example: pixel (150,50) in a 200x100 image on a 400x200 rect normalises to (0.75,0.5),
        // then maps to (100,0).
        Vector2 canvasCoords = new Vector2(normalizedPoint.x * canvasSize.x - canvasSize.x / 2, normalizedPoint.y * canvasSize.y - canvasSize.y / 2);

        // 将画布上的坐标转换为世界坐标
        return canvasRectTransform.TransformPoint(canvasCoords);
    }
}
