// Stand-in for the OpenCVForUnity asset: pixels between Unity textures and Mats.
using System;
using System.Runtime.InteropServices;
using OpenCVForUnity.CoreModule;
using UnityEngine;

namespace OpenCVForUnity.UnityUtils
{
    public static class Utils
    {
        /// <summary>
        /// Copies the texture into a Mat of 4 (RGBA), 3 (RGB) or 1 (grey) channels of the texture's size;
        /// with flip the Mat's row 0 is the image's top row.
        /// </summary>
        public static void texture2DToMat(Texture2D texture2D, Mat mat, bool flip = true)
        {
            int w = texture2D.width, h = texture2D.height, channels = mat.channels();
            if (mat.rows() != h || mat.cols() != w)
            {
                throw new ArgumentException("The Mat object must have the same size as the Texture2D.");
            }
            Color32[] pixels = texture2D.GetPixels32();
            var data = new byte[w * h * channels];
            for (int row = 0; row < h; row++)
            {
                int y = flip ? h - 1 - row : row;
                for (int x = 0; x < w; x++)
                {
                    Color32 c = pixels[y * w + x];
                    int i = (row * w + x) * channels;
                    if (channels == 1)
                    {
                        data[i] = (byte)Math.Round(0.299 * c.r + 0.587 * c.g + 0.114 * c.b);
                        continue;
                    }
                    data[i] = c.r;
                    data[i + 1] = c.g;
                    data[i + 2] = c.b;
                    if (channels == 4)
                    {
                        data[i + 3] = c.a;
                    }
                }
            }
            Marshal.Copy(data, 0, mat.m.Data, data.Length);
        }

        /// <summary>Copies a Mat of 4, 3 or 1 channels into the texture of the Mat's size; with flip row 0 is the top.</summary>
        public static void matToTexture2D(Mat mat, Texture2D texture2D, bool flip = true)
        {
            int w = mat.cols(), h = mat.rows(), channels = mat.channels();
            if (texture2D.height != h || texture2D.width != w)
            {
                throw new ArgumentException("The Texture2D object must have the same size as the Mat.");
            }
            var data = new byte[w * h * channels];
            OpenCvSharp.Mat source = mat.m.IsContinuous() ? mat.m : mat.m.Clone();
            Marshal.Copy(source.Data, data, 0, data.Length);
            GC.KeepAlive(source);
            var pixels = new Color32[w * h];
            for (int row = 0; row < h; row++)
            {
                int y = flip ? h - 1 - row : row;
                for (int x = 0; x < w; x++)
                {
                    int i = (row * w + x) * channels;
                    pixels[y * w + x] = channels == 1
                        ? new Color32(data[i], data[i], data[i], 255)
                        : new Color32(data[i], data[i + 1], data[i + 2], channels == 4 ? data[i + 3] : (byte)255);
                }
            }
            texture2D.SetPixels32(pixels);
        }
    }
}
