using UnityEngine;
using UnityEngine.UI;
using OpenCVForUnity.CoreModule;
using OpenCVForUnity.ImgprocModule;
using OpenCVForUnity.UnityUtils;

public class GaussianBlurExample : MonoBehaviour
{
    public Texture2D sourceTexture;
    public RawImage outputImage;
    public int kernelSize = 5; // Size of the Gaussian kernel
    public double sigmaX = 1.0; // Standard deviation in the X direction

    void Start()
    {
        // Convert Texture2D to Mat
        Mat mat = new Mat(sourceTexture.height, sourceTexture.width, CvType.CV_8UC3);
        Utils.texture2DToMat(sourceTexture, mat);

        // Create a new Mat object for the output
        Mat outputMat = new Mat();

        // Apply Gaussian blur
        Imgproc.GaussianBlur(mat, outputMat, new Size(kernelSize, kernelSize), sigmaX);

        // Convert Mat to Texture2D
        Texture2D outputTexture = new Texture2D(sourceTexture.width, sourceTexture.height, TextureFormat.RGBA32, false);
        Utils.matToTexture2D(outputMat, outputTexture);

        // Display the result
        outputImage.texture = outputTexture;
    }
}
