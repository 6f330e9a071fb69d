/*
 * Each frame, copies the assigned render texture into a CPU-side texture, encodes it as PNG and
 * passes those bytes to the lane detector, which decodes them again.
 */
using UnityEngine;

public class LaneDetectionUpdate : MonoBehaviour
{
    public LaneDetection laneDetection;
    public RenderTexture renderTexture;

    private void Update()
    {
        byte[] frameData = GetFrameDataFromRenderTexture(renderTexture);
        laneDetection.ProcessFrame(frameData);
    }

    private byte[] GetFrameDataFromRenderTexture(RenderTexture renderTexture)
    {
        Texture2D texture2D = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.RGB24, false);
        // ReadPixels reads from the active render texture, so the target is made active first and
        // reset to null afterwards.
        RenderTexture.active = renderTexture;
        texture2D.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
        texture2D.Apply();
        RenderTexture.active = null;

        // Encode the Texture2D frame to PNG format
        byte[] frameData = texture2D.EncodeToPNG();

        Destroy(texture2D);

        return frameData;
    }
}
