/*
 * Finds coloured blobs in a texture at startup and places a prefab marker under a UI parent for
 * each one. Start fills the HSV ranges, then FindCircles converts the image to HSV. For each range
 * it masks matching pixels, traces outer contours and records each centroid with a name from
 * GetColorName. Because adjacent ranges share their boundary hue, a blob on a boundary can be
 * recorded once for each range.
 */
using System.Collections.Generic;
using UnityEngine;
using OpenCVForUnity;
using OpenCVForUnity.CoreModule;
using OpenCVForUnity.ImgprocModule;
using OpenCVForUnity.UnityUtils;

public class CircleDetectionWithColor : MonoBehaviour
{
    /// <summary>
    /// Immutable pair of a blob centroid in image pixels and its colour name.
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
    public Texture2D sourceTexture;
    public List<CircleInfo> circleInfos = new List<CircleInfo>();


    /// <summary>
    /// Each entry holds two Scalars, the lower and upper HSV bounds, both inclusive.
    /// </summary>
    private List<Scalar[]> colorRanges = new List<Scalar[]>();

    public GameObject targetObjectParent;
    public GameObject pointPrefabOBJ;

    void Start()
    {
        Debug.Log("1111111112");
        if (sourceTexture == null)
        {
            Debug.LogError("Source texture not assigned.");
            return;
        }

        // The ranges must be built before FindCircles, which iterates colorRanges.
        InitializeColorRanges();
        FindCircles();

        foreach (var circle in circleInfos)
        {
            Debug.Log("3333");
            if (circle != null)
            {
                Debug.Log($"Circle Center: {circle.Center}, Color: {circle.Color}");
                var item = Instantiate(pointPrefabOBJ, targetObjectParent.transform);
                // The row index is negated so that rows lower in the image get lower local y. A
                // centroid at (40,30) lands at local (40,-30) from the parent's pivot.
                item.GetComponent<RectTransform>().localPosition = new Vector3(circle.Center.x, -1 * circle.Center.y, 0);
            }
            else
            {
                Debug.Log("Circle Center: null, Color: null");
            }
        }

        Debug.Log("22222");
    }

    void InitializeColorRanges()
    {
        // Hue uses OpenCV's 8-bit scale of 0 to 180, and saturation and value run 0 to 255. The
        // coloured ranges need S and V of at least 50, while the white range takes any hue with S
        // up to 30 and V of at least 200.
        colorRanges.Clear();

        // 红色范围    
        colorRanges.Add(new Scalar[] { new Scalar(0, 50, 50), new Scalar(10, 255, 255) });
        colorRanges.Add(new Scalar[] { new Scalar(10, 50, 50), new Scalar(25, 255, 255) });
        colorRanges.Add(new Scalar[] { new Scalar(25, 50, 50), new Scalar(35, 255, 255) });
        // 黄色范围
        colorRanges.Add(new Scalar[] { new Scalar(35, 50, 50), new Scalar(60, 255, 255) });
        // 绿色范围
        colorRanges.Add(new Scalar[] { new Scalar(60, 50, 50), new Scalar(90, 255, 255) });
        // 青色范围
        colorRanges.Add(new Scalar[] { new Scalar(90, 50, 50), new Scalar(120, 255, 255) });
        // 蓝色范围
        colorRanges.Add(new Scalar[] { new Scalar(120, 50, 50), new Scalar(150, 255, 255) });
        // 紫色范围
        colorRanges.Add(new Scalar[] { new Scalar(150, 50, 50), new Scalar(180, 255, 255) });
        // 白色范围
        colorRanges.Add(new Scalar[] { new Scalar(0, 0, 200), new Scalar(180, 30, 255) });
    }

    void FindCircles()
    {
        Debug.Log("444444444");
        Mat sourceMat = new Mat(sourceTexture.height, sourceTexture.width, CvType.CV_8UC3);
        Utils.texture2DToMat(sourceTexture, sourceMat, true);

        Mat hsvMat = new Mat();
        // The conversion expects RGB channel order, which matches the three-channel mat filled
        // above.
        Imgproc.cvtColor(sourceMat, hsvMat, Imgproc.COLOR_RGB2HSV);

        circleInfos.Clear();
        foreach (var range in colorRanges)
        {
            Mat maskMat = new Mat();
            Scalar lowerBound = range[0];
            Scalar upperBound = range[1];

            // The mask is 255 where all three channels lie within both bounds, and 0 elsewhere.
            Core.inRange(hsvMat, lowerBound, upperBound, maskMat);

            List<MatOfPoint> contours = new List<MatOfPoint>();
            Mat hierarchy = new Mat();
            Imgproc.findContours(maskMat, contours, hierarchy, Imgproc.RETR_EXTERNAL, Imgproc.CHAIN_APPROX_SIMPLE);

            foreach (var contour in contours)
            {
                Moments moments = Imgproc.moments(contour);
                if (moments.m00 != 0)
                {
                    int cx = (int)(moments.m10 / moments.m00);
                    int cy = (int)(moments.m01 / moments.m00);
                    // The name depends only on the range, so every contour from one range gets the
                    // same name.
                    string colorName = GetColorName(lowerBound, upperBound);
                    circleInfos.Add(new CircleInfo(new Vector2(cx, cy), colorName));

                }
            }

            // Mats hold native memory, so each range's mask is released before the next one.
            maskMat.release();
        }

        hsvMat.release();
        sourceMat.release();
    }
    /// <summary>
    /// Picks a name from the range's bounds, mostly its lower hue, and the first matching branch
    /// wins. Range 35–60 gives "Yellow" and 150–180 gives "Purple". The white range
    /// (0,0,200)–(180,30,255) fails every hue branch, because its upper hue 180 breaks the first
    /// test and its lower hue 0 is below every other band, so it reaches "White".
    /// </summary>
    string GetColorName(Scalar lowerBound, Scalar upperBound)
    {
        // 取掩码区间的 Hue 均值来判断
        double hueAverage = (lowerBound.val[0] + upperBound.val[0]) / 2;

        if ((lowerBound.val[0] >= 0 && upperBound.val[0] <= 10) || (lowerBound.val[0] >= 170 && upperBound.val[0] <= 180))
        {
            return "Red"; // 红色
        }
        else if (lowerBound.val[0] >= 10 && lowerBound.val[0] < 25)
        {
            return "Deep Red"; // 深红色
        }
        else if (lowerBound.val[0] >= 25 && lowerBound.val[0] < 35)
        {
            return "Orange"; // 橙色
        }
        else if (lowerBound.val[0] >= 35 && lowerBound.val[0] < 60)
        {
            return "Yellow"; // 黄色
        }
        else if (lowerBound.val[0] >= 60 && lowerBound.val[0] < 90)
        {
            return "Green"; // 绿色
        }
        else if (lowerBound.val[0] >= 90 && lowerBound.val[0] < 120)
        {
            return "Cyan"; // 青色
        }
        else if (lowerBound.val[0] >= 120 && lowerBound.val[0] < 150)
        {
            return "Blue"; // 蓝色
        }
        else if (lowerBound.val[0] >= 150 && lowerBound.val[0] < 170)
        {
            return "Purple"; // 紫色
        }   
        else if ((lowerBound.val[0] == 0 && lowerBound.val[1] == 0 && lowerBound.val[2] >= 200 &&
            upperBound.val[0] == 180 && upperBound.val[1] <= 30 && upperBound.val[2] <= 255))
        {
            return "White"; // 白色
        }
        else
        {
            return "Unknown"; // 未知颜色
        }
    }

    /// <summary>
    /// Temporarily makes rt the active render texture so that ReadPixels copies from it. Apply
    /// uploads the pixels, and the previous active texture is restored. The caller owns the new
    /// RGB24 texture.
    /// </summary>
    Texture2D ConvertRenderTextureToTexture2D(RenderTexture rt)
    {
        RenderTexture mRt = RenderTexture.active;
        RenderTexture.active = rt;

        Texture2D t2d = new Texture2D(rt.width, rt.height, TextureFormat.RGB24, false);

        t2d.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        t2d.Apply();

        RenderTexture.active = mRt;
        return t2d;
    }
}
