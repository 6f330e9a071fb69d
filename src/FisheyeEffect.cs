/*
 * Copies each rendered camera frame to the output in OnRenderImage, through the fisheye material
 * when one is assigned, otherwise unchanged.
 */
using UnityEngine;

public class FisheyeEffect : MonoBehaviour
{
    public Material fisheyeMaterial; // 鱼眼效果的材质
    public RenderTexture renderTexture; // 如果需要离屏渲染

    void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        if (fisheyeMaterial != null)
        {
            Graphics.Blit(src, dest, fisheyeMaterial);
        }
        else
        {
            Graphics.Blit(src, dest);
        }
    }
}
