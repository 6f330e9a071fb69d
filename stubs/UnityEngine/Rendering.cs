// Stand-in for the Unity engine: cameras, textures, materials and drawing. Nothing is rendered;
// textures hold real pixels (row 0 at the bottom) and what is drawn is recorded in Drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public enum MonoOrStereoscopicEye
        {
            Left, Right, Mono
        }

        float? aspectValue;

        public float fieldOfView { get; set; } = 60;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0);
        public RenderTexture targetTexture { get; set; }

        public float aspect
        {
            // When aspect has not been set, Unity uses the camera's pixel rect, so a rect narrower
            // than the full target changes it. This stub ignores rect and divides the whole
            // target's width by its height: for example, 1920 by 1080 gives about 1.78.
            get => aspectValue ?? (targetTexture != null ? (float)targetTexture.width / targetTexture.height : (float)Screen.width / Screen.height);
            set => aspectValue = value;
        }

        /// <summary>x and y from 0 to 1 across the view, (0, 0) bottom left; z the distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfExtents(p.z);
            return new Vector3(0.5f + p.x / (2 * half.x), 0.5f + p.y / (2 * half.y), p.z);
        }

        /// <summary>Half the width and height of the view at distance z in front of the camera.</summary>
        Vector2 HalfExtents(float z)
        {
            float halfHeight = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2) * z;
            return new Vector2(halfHeight * aspect, halfHeight);
        }

        /// <summary>The four corners of the view at distance z in the camera's space: bottom left, top left, top right, bottom right.</summary>
        public void CalculateFrustumCorners(Rect viewport, float z, MonoOrStereoscopicEye eye, Vector3[] outCorners)
        {
            Vector2 half = HalfExtents(z);
            float halfWidth = half.x, halfHeight = half.y;
            float left = -halfWidth + 2 * halfWidth * viewport.x;
            float right = -halfWidth + 2 * halfWidth * (viewport.x + viewport.width);
            float bottom = -halfHeight + 2 * halfHeight * viewport.y;
            float top = -halfHeight + 2 * halfHeight * (viewport.y + viewport.height);
            outCorners[0] = new Vector3(left, bottom, z);
            outCorners[1] = new Vector3(left, top, z);
            outCorners[2] = new Vector3(right, top, z);
            outCorners[3] = new Vector3(right, bottom, z);
        }

        /// <summary>Each enabled camera hands its frame (only its background here) to the scripts' OnRenderImage.</summary>
        internal static void RenderAll()
        {
            foreach (GameObject go in Scene.objects.ToList())
            {
                Camera camera = go.GetComponent<Camera>();
                if (camera is null || !camera.enabled || !go.activeInHierarchy)
                {
                    continue;
                }
                var effects = Scene.behaviours.Where(b => b.gameObject == go && b.started && b.enabledSelf && Scene.Has(b, "OnRenderImage", 2)).ToList();
                if (effects.Count == 0)
                {
                    continue;
                }
                RenderTexture dest = camera.targetTexture;
                var src = new RenderTexture(dest?.width ?? Screen.width, dest?.height ?? Screen.height, 24);
                src.Fill(camera.backgroundColor);
                foreach (var b in effects)
                {
                    Scene.Send(b, "OnRenderImage", src, dest);
                }
            }
        }
    }

    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static implicit operator Color32(Color c)
        {
            return new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
        }

        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);

        static byte ToByte(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255);
    }

    public enum TextureFormat
    {
        RGB24 = 3, RGBA32 = 4, ARGB32 = 5
    }

    public class Texture : Object
    {
        internal Color32[] pixels;
        int widthValue;
        int heightValue;

        public int width => widthValue;
        public int height => heightValue;

        internal void Allocate(int w, int h)
        {
            widthValue = w;
            heightValue = h;
            pixels = new Color32[w * h];
        }

        internal void Fill(Color color)
        {
            Color32 c = color;
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = c;
            }
        }

        /// <summary>Copies another texture's pixels, sampling the nearest when the sizes differ.</summary>
        internal void CopyFrom(Texture source)
        {
            for (int y = 0; y < height; y++)
            {
                int sy = y * source.height / height;
                for (int x = 0; x < width; x++)
                {
                    pixels[y * width + x] = source.pixels[sy * source.width + x * source.width / width];
                }
            }
        }
    }

    public class Texture2D : Texture
    {
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Allocate(width, height);
            if (format == TextureFormat.RGB24)
            {
                Fill(Color.black);
            }
        }

        public Color32[] GetPixels32() => (Color32[])pixels.Clone();

        public void SetPixels32(Color32[] colors)
        {
            for (int i = 0; i < pixels.Length; i++)
            {
                Store(i, colors[i]);
            }
        }

        /// <summary>
        /// Out-of-range coordinates are always clamped to the edge here. Unity clamps or repeats
        /// them according to the texture's wrap mode, which repeats by default.
        /// </summary>
        public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && x < width && y >= 0 && y < height)
            {
                Store(y * width + x, color);
            }
        }

        void Store(int index, Color32 c)
        {
            if (format == TextureFormat.RGB24)
            {
                c.a = 255;
            }
            pixels[index] = c;
        }

        /// <summary>Reads the rectangle of RenderTexture.active into this texture at (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            // With no active render texture, Unity reads from the screen. This stub returns and
            // leaves the texture unchanged.
            if (rt is null)
            {
                return;
            }
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
                    if (sx < rt.width && sy < rt.height && dx < width && dy < height)
                    {
                        Store(dy * width + dx, rt.pixels[sy * rt.width + sx]);
                    }
                }
            }
        }

        public void Apply()
        {
        }

        public byte[] EncodeToPNG()
        {
            var data = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[(height - 1 - y) * width + x];
                    int i = (y * width + x) * 4;
                    data[i] = c.r;
                    data[i + 1] = c.g;
                    data[i + 2] = c.b;
                    data[i + 3] = c.a;
                }
            }
            using (var stream = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }

        /// <summary>Decodes a PNG or JPG and resizes the texture to it.</summary>
        public bool LoadImage(byte[] data)
        {
            StbImageSharp.ImageResult image;
            try
            {
                image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            Allocate(image.Width, image.Height);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int i = ((height - 1 - y) * width + x) * 4;
                    Store(y * width + x, new Color32(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]));
                }
            }
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            Allocate(width, height);
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Unity returns null for a shader name it cannot find. This stub returns a new shader for
        /// any name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, ComputeBuffer> buffers = new Dictionary<string, ComputeBuffer>();

        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader?.name ?? "";
        }

        public void SetBuffer(string name, ComputeBuffer value) => buffers[name] = value;

        /// <summary>Stand-in only: the buffer that SetBuffer keeps under this name.</summary>
        public ComputeBuffer GetBuffer(string name) => buffers.TryGetValue(name, out ComputeBuffer b) ? b : null;

        public bool SetPass(int pass)
        {
            GL.material = this;
            return true;
        }
    }

    public class Renderer : Component
    {
        Material materialValue;

        public bool enabled { get; set; } = true;

        public Material material
        {
            get => materialValue ?? (materialValue = new Material(Shader.Find("Standard")));
            set => materialValue = value;
        }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];

        public float startWidth { get; set; } = 1;
        public float endWidth { get; set; } = 1;
        public bool useWorldSpace { get; set; } = true;

        public int positionCount
        {
            get => points.Length;
            set => Array.Resize(ref points, value);
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index >= 0 && index < points.Length)
            {
                points[index] = position;
            }
        }

        public void SetPositions(Vector3[] positions)
        {
            Array.Copy(positions, points, Math.Min(positions.Length, points.Length));
        }

        public Vector3 GetPosition(int index) => points[index];

        public int GetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, points.Length);
            Array.Copy(points, positions, n);
            return n;
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];

        public uint GetIndexCount(int submesh) => (uint)triangles.Length;
    }

    public enum ComputeBufferType
    {
        Default = 0, IndirectArguments = 256
    }

    public class ComputeBuffer
    {
        Array data;

        public int count { get; }
        public int stride { get; }
        bool released;

        public ComputeBuffer(int count, int stride) : this(count, stride, ComputeBufferType.Default)
        {
        }

        public ComputeBuffer(int count, int stride, ComputeBufferType type)
        {
            this.count = count;
            this.stride = stride;
        }

        public void SetData(Array source) => data = (Array)source.Clone();

        public void GetData(Array destination)
        {
            if (data != null)
            {
                Array.Copy(data, destination, Math.Min(data.Length, destination.Length));
            }
        }

        public void Release() => released = true;
        public bool IsValid() => !released;
    }

    public class MaterialPropertyBlock
    {
    }

    public class Animator : Behaviour
    {
        public string state { get; private set; }
        public float normalizedTime { get; private set; }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            state = stateName;
            this.normalizedTime = normalizedTime;
        }

        /// <summary>
        /// This stub's Update does nothing, so normalizedTime stays where Play set it. Unity's
        /// Update advances the animator by deltaTime.
        /// </summary>
        public void Update(float deltaTime)
        {
        }
    }

    public class Gradient
    {
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
            if (source != null && dest != null)
            {
                dest.CopyFrom(source);
            }
        }

        /// <summary>
        /// The material is ignored here, and the source is copied as a plain Blit would copy it.
        /// Unity draws the source through the material's shader.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat) => Blit(source, dest);

        public static void DrawMeshInstancedIndirect(Mesh mesh, int submeshIndex, Material material, Bounds bounds, ComputeBuffer bufferWithArgs)
        {
            Drawn.Add(Drawn.instanced, new Drawn.Instanced(mesh, material, bufferWithArgs));
        }

        public static void DrawMeshInstancedIndirect(Mesh mesh, int submeshIndex, Material material, Bounds bounds, ComputeBuffer bufferWithArgs, int argsOffset, MaterialPropertyBlock properties, ShadowCastingMode castShadows, bool receiveShadows, int layer, Camera camera, LightProbeUsage lightProbeUsage)
        {
            DrawMeshInstancedIndirect(mesh, submeshIndex, material, bounds, bufferWithArgs);
        }
    }

    public static class GL
    {
        public const int LINES = 1;
        internal static Material material;
        static int mode = -1;

        public static void PushMatrix()
        {
        }

        public static void PopMatrix()
        {
        }

        public static void LoadOrtho()
        {
        }

        public static void Begin(int mode)
        {
            GL.mode = mode;
        }

        public static void Vertex3(float x, float y, float z)
        {
            if (mode == LINES)
            {
                Drawn.Add(Drawn.glVertices, new Vector3(x, y, z));
            }
        }

        public static void End()
        {
            mode = -1;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) => Drawn.Add(Drawn.gizmos, new Drawn.Gizmo("Line", from, to, color));
        public static void DrawCube(Vector3 center, Vector3 size) => Drawn.Add(Drawn.gizmos, new Drawn.Gizmo("Cube", center, size, color));
        public static void DrawSphere(Vector3 center, float radius) => Drawn.Add(Drawn.gizmos, new Drawn.Gizmo("Sphere", center, Vector3.one * radius, color));
    }

    /// <summary>Stand-in only: what was drawn, for the tests to read.</summary>
    public static class Drawn
    {
        public struct Line
        {
            public Vector3 start;
            public Vector3 end;
            public Color color;
            public float duration;

            public Line(Vector3 start, Vector3 end, Color color, float duration)
            {
                this.start = start;
                this.end = end;
                this.color = color;
                this.duration = duration;
            }
        }

        public struct Gizmo
        {
            public string kind;
            public Vector3 a;
            public Vector3 b;
            public Color color;

            public Gizmo(string kind, Vector3 a, Vector3 b, Color color)
            {
                this.kind = kind;
                this.a = a;
                this.b = b;
                this.color = color;
            }
        }

        public struct Instanced
        {
            public Mesh mesh;
            public Material material;
            public ComputeBuffer args;

            public Instanced(Mesh mesh, Material material, ComputeBuffer args)
            {
                this.mesh = mesh;
                this.material = material;
                this.args = args;
            }
        }

        /// <summary>Debug.DrawLine calls since the reset.</summary>
        public static readonly List<Line> debugLines = new List<Line>();
        /// <summary>What the last SceneRunner.DrawGizmos drew.</summary>
        public static readonly List<Gizmo> gizmos = new List<Gizmo>();
        /// <summary>The GL.LINES vertices of the last frame, in pairs.</summary>
        public static readonly List<Vector3> glVertices = new List<Vector3>();
        /// <summary>Instanced draws since the reset.</summary>
        public static readonly List<Instanced> instanced = new List<Instanced>();

        internal static void Add<T>(List<T> list, T item)
        {
            lock (list)
            {
                list.Add(item);
            }
        }

        internal static void Clear()
        {
            debugLines.Clear();
            gizmos.Clear();
            glVertices.Clear();
            instanced.Clear();
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off, On, TwoSided, ShadowsOnly
    }

    public enum LightProbeUsage
    {
        Off, BlendProbes, UseProxyVolume, CustomProvided
    }
}
