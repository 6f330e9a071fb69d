/*
 * Copies sourceRenderTexture into a new Texture2D each time DetectCircles runs, shows it on
 * RawImage, converts it to HSV and, for each of nine colour ranges, finds outer blobs and records
 * each blob's pixel centroid with a colour label in circleInfos. DetectCircles is called from
 * Update every frame and is also scheduled from Start. Each call rebuilds colorRanges before
 * FindCircles iterates it. Previous results are cleared only after both texture conversions
 * succeed.
 */
using System.Collections.Generic;
using OpenCVForUnity.CoreModule;
using OpenCVForUnity.ImgprocModule;
using OpenCVForUnity.UnityUtils;
using UnityEngine;
using UnityEngine.UI;

public class CircleDetectionWithColorRT : MonoBehaviour
{
    public RawImage RawImage;
    /// <summary>
    /// Refilled by FindCircles; centres are in Mat pixel coordinates, truncated to whole pixels.
    /// </summary>
    public List<CircleInfo> circleInfos = new List<CircleInfo>(); // 存储圆心和颜色的列表
    public RenderTexture sourceRenderTexture;
    public GameObject targetObjectParent;
    public GameObject pointPrefabOBJ;

    /// <summary>
    /// Each entry is a two-element {lower, upper} HSV bound pair, with hue on OpenCV's 0..180
    /// scale.
    /// </summary>
    private List<Scalar[]> colorRanges = new List<Scalar[]>(); // 存储颜色范围的列表
    private Texture2D lastTexture;

    private void Start()
    {
        // Calls DetectCircles by name after a one second delay.
        InvokeRepeating("DetectCircles", 1, 0);
    }

    private void Update()
    {
        DetectCircles();
    }
    private void DetectCircles()
    {
        if (sourceRenderTexture == null)
        {
            Debug.LogError("Source texture not assigned.");
            return;
        }
        // Cleared and rebuilt on every call, so the list always holds the same nine pairs in the
        // same order.
        InitializeColorRanges(); // 初始化颜色范围列表

        FindCircles();
        // Only null entries are logged; valid results are left in circleInfos.
        foreach (var circleInfo in circleInfos)
        {
            if (circleInfo == null)
            {
                Debug.Log($"Circle Center: null, Color: null");
            }
        }
    }
    private void InitializeColorRanges()
    {
        // 创建颜色范围数组
        colorRanges.Clear(); // 清空之前的颜色范围

        // 将常见颜色范围添加到列表中
        colorRanges.Add(new Scalar[] { new Scalar(0, 50, 50), new Scalar(10, 255, 255) }); // 红色1
        colorRanges.Add(new Scalar[] { new Scalar(10, 50, 50), new Scalar(25, 255, 255) }); // 深红色
        colorRanges.Add(new Scalar[] { new Scalar(25, 50, 50), new Scalar(35, 255, 255) }); // 橙色
        colorRanges.Add(new Scalar[] { new Scalar(35, 50, 50), new Scalar(60, 255, 255) }); // 黄色
        colorRanges.Add(new Scalar[] { new Scalar(60, 50, 50), new Scalar(90, 255, 255) }); // 绿色
        colorRanges.Add(new Scalar[] { new Scalar(90, 50, 50), new Scalar(120, 255, 255) }); // 青色
        colorRanges.Add(new Scalar[] { new Scalar(120, 50, 50), new Scalar(150, 255, 255) }); // 蓝色
        colorRanges.Add(new Scalar[] { new Scalar(150, 50, 50), new Scalar(180, 255, 255) }); // 紫色

        // 特殊颜色范围
        colorRanges.Add(new Scalar[] { new Scalar(0, 0, 200), new Scalar(180, 30, 255) }); // 白色

    }

    private void FindCircles()
    {
        // Convert the source RenderTexture to Texture2D
        Texture2D texture = ConvertRenderTextureToTexture2D(sourceRenderTexture);
        // RawImage is updated before the null check, so it shows whatever the conversion returned.
        RawImage.texture = texture;

        if (texture == null)
        {
            Debug.LogError("Conversion of RenderTexture to Texture2D failed.");
            return;
        }

        // Convert Texture2D to Mat
        Mat mat = new Mat(texture.height, texture.width, CvType.CV_8UC3);
        Utils.texture2DToMat(texture, mat);

        if (mat.empty())
        {
            Debug.LogError("Conversion of Texture2D to Mat failed.");
            return;
        }

        // Convert to HSV color space
        Mat hsv = new Mat();
        // The Mat is read as RGB order for this conversion.
        Imgproc.cvtColor(mat, hsv, Imgproc.COLOR_RGB2HSV);

        // Cleared after the early returns, so a failed conversion leaves the previous results in
        // place.
        circleInfos.Clear();

        // Loop over all color ranges
        foreach (var colorRange in colorRanges)
        {
            // Mask based on the current color range
            Mat mask = new Mat();
            Scalar lowerBound = colorRange[0];
            Scalar upperBound = colorRange[1];
            Core.inRange(hsv, lowerBound, upperBound, mask);

            if (mask.empty())
            {
                Debug.LogWarning("Mask creation failed for color range.");
                continue;
            }

            // Find contours within the mask
            List<MatOfPoint> contours = new List<MatOfPoint>();
            Mat hierarchy = new Mat();
            // RETR_EXTERNAL keeps only outer boundaries, so holes inside a blob do not add extra
            // entries.
            Imgproc.findContours(mask, contours, hierarchy, Imgproc.RETR_EXTERNAL, Imgproc.CHAIN_APPROX_SIMPLE);

            // Calculate the center of each contour
            foreach (var contour in contours)
            {
                Moments moments = Imgproc.moments(contour);
                // m00 is the contour area; zero-area contours are skipped so the centroid division
                // cannot divide by zero. Example: a square from (0,0) to (10,10) gives m00 = 100
                // and m10 = 500, so centerX = 5.
                if (moments.m00 != 0) // Ensure the contour is valid
                {
                    int centerX = (int)(moments.m10 / moments.m00);
                    int centerY = (int)(moments.m01 / moments.m00);

                    // Assign color for visualization
                    string colorName = GetColorName(lowerBound, upperBound);
                    circleInfos.Add(new CircleInfo(new Vector2(centerX, centerY), colorName));
                }
                // Native memory is freed per contour because this loop runs every frame.
                contour.release();
            }

            // Clean up
            hierarchy.release();
            mask.release();
        }

        // Release memory
        hsv.release();
        mat.release();
    }

    // Convert a RenderTexture to Texture2D
    private Texture2D ConvertRenderTextureToTexture2D(RenderTexture rt)
    {
        // The previous frame's texture is destroyed before a new one is made, so only one
        // converted texture exists at a time; RawImage is pointed at the new one right after this
        // returns.
        Destroy(lastTexture);
        Texture2D tex = lastTexture = new Texture2D(rt.width, rt.height, TextureFormat.ARGB32, false);
        // ReadPixels reads from the active render texture, so rt is made active for the copy and
        // the previous target is restored.
        RenderTexture currentRT = RenderTexture.active;
        RenderTexture.active = rt;

        tex.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        tex.Apply();

        RenderTexture.active = currentRT;
        if (tex == null)
        {
            Debug.LogError("Texture2D is null after conversion.");
        }
        return tex;
    }

    // Get the color name for visualization based on lower and upper bounds
    private string GetColorName(Scalar lowerBound, Scalar upperBound)
    {
        // This is a simple mapping of colors based on the hue values
        double hueCenter = (lowerBound.val[0] + upperBound.val[0]) / 2;

        // The label is chosen from the lower hue bound. Example: the range 10..25 fails the Red
        // test because its upper hue exceeds 10, then matches Deep Red; 150..180 matches Purple.
        if ((lowerBound.val[0] >= 0 && upperBound.val[0] <= 10) || (lowerBound.val[0] >= 170 && upperBound.val[0] <= 180))
            return "Red"; // Red

        if (lowerBound.val[0] >= 10 && lowerBound.val[0] < 25)
            return "Deep Red"; // Deep Red (#ff2800)

        if (lowerBound.val[0] >= 25 && lowerBound.val[0] < 35)
            return "Orange"; // Orange

        if (lowerBound.val[0] >= 35 && lowerBound.val[0] < 60)
            return "Yellow"; // Yellow

        if (lowerBound.val[0] >= 60 && lowerBound.val[0] < 90)
            return "Green"; // Green

        if (lowerBound.val[0] >= 90 && lowerBound.val[0] < 120)
            return "Cyan"; // Cyan

        if (lowerBound.val[0] >= 120 && lowerBound.val[0] < 150)
            return "Blue"; // Blue

        if (lowerBound.val[0] >= 150 && lowerBound.val[0] < 170)
            return "Purple"; // Purple

        // White color detection
        // Adjusted Range for White
        if (lowerBound.val[0] == 0 && lowerBound.val[1] == 0 && lowerBound.val[2] >= 200 &&
            upperBound.val[0] == 180 && upperBound.val[1] <= 30 && upperBound.val[2] <= 255)
        {
            return "White"; // White
        }
        return "Unknown"; // Unknown color
    }

    /// <summary>
    /// Immutable pairing of a blob centroid and the colour label of the range that found it.
    /// </summary>
    public class CircleInfo
    {
        public Vector2 Center { get; }
        public string Color { get; }

        public CircleInfo(Vector2 center, string color)
        {
            Center = center;
            Color = color;
        }
    }
}
