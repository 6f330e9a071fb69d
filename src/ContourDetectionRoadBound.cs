/*
 * Roughly every 0.02 seconds, copies a RenderTexture into a reusable Texture2D, applies an OpenCV
 * Gaussian blur, and stores the blurred frame as PNG bytes in the shared IManagerData's
 * roadbounddata. Start resolves the data service and sizes both textures to the render texture
 * before it starts the coroutine. The coroutine waits one second before its first pass and then
 * loops for as long as the component runs.
 */
using OpenCVForUnity.CoreModule;
using OpenCVForUnity.ImgprocModule;
using OpenCVForUnity.UnityUtils;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ContourDetectionRoadBound : MonoBehaviour
{
    public RenderTexture sourceRenderTexture;
    Texture2D texture2D;
    Texture2D outputTexture;

    /// <summary>
    /// Used as both width and height of the blur window; OpenCV requires a positive odd size, and 5
    /// gives a 5x5 window.
    /// </summary>
    public int kernelSize = 5;
    public double sigmaX = 1.0;

    [HideInInspector]
    private IManagerData _managerData;

    void Start()
    {
        _managerData = DependencyInJector.Resolve<IManagerData>();
        texture2D = new Texture2D(sourceRenderTexture.width, sourceRenderTexture.height, TextureFormat.ARGB32, false);
        outputTexture = new Texture2D(texture2D.width, texture2D.height, TextureFormat.RGBA32, false);
        StartCoroutine(UpdateDetectionBound());
    }

    IEnumerator UpdateDetectionBound()
    {
        yield return new WaitForSeconds(1);
        while (true)
        {
            yield return new WaitForSeconds(0.02f);
            texture2D = ConvertRenderTextureToTexture2D(sourceRenderTexture);
            Mat rgbaMat = new Mat(texture2D.height, texture2D.width, CvType.CV_8UC3);
            Utils.texture2DToMat(texture2D, rgbaMat);

            // 應用高斯模糊
            Mat blurredMat = new Mat();
            Imgproc.GaussianBlur(rgbaMat, blurredMat, new Size(kernelSize, kernelSize), sigmaX);
            Utils.matToTexture2D(blurredMat, outputTexture);
            _managerData.roadbounddata = outputTexture.EncodeToPNG();
            // Both Mats are allocated anew each pass, so releasing their native memory here keeps
            // it from piling up across frames.
            rgbaMat.release();
            blurredMat.release();
        }

    }

    Texture2D ConvertRenderTextureToTexture2D(RenderTexture rt)
    {
        RenderTexture previous = RenderTexture.active;
        // ReadPixels reads from whatever RenderTexture is active, so rt is made active for the
        // copy and the previous one is restored afterwards.
        RenderTexture.active = rt;
        texture2D.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        texture2D.Apply();
        RenderTexture.active = previous;

        // Check if the texture is null
        if (texture2D == null)
        {
            Debug.LogError("Texture2D is null after conversion.");
        }

        return texture2D;
    }
}
