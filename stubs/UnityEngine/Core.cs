// Stand-in for the Unity engine: time, application, console, input, screen and cursor.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float unscaledTime { get; internal set; }
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            time = deltaTime = fixedTime = unscaledTime = 0;
            frameCount = 0;
            fixedDeltaTime = 0.02f;
        }
    }

    public enum LogType
    {
        Error, Assert, Warning, Log, Exception
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>The StreamingAssets folder beside the running assembly; the stand-in lets a test point it elsewhere.</summary>
        public static string streamingAssetsPath { get; set; } = Path.Combine(Path.GetDirectoryName(typeof(Application).Assembly.Location), "StreamingAssets");

        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }

    public static class Debug
    {
        static readonly object gate = new object();

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);

        static void Write(LogType type, object message)
        {
            string text = message is null ? "Null" : message.ToString();
            lock (gate)
            {
                Console.Out.WriteLine(type == LogType.Log ? text : type + ": " + text);
                Console.Out.Flush();
                Application.Raise(text, "", type);
            }
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
            Drawn.Add(Drawn.debugLines, new Drawn.Line(start, end, color, duration));
        }
    }

    public enum KeyCode
    {
        /// <summary>
        /// K and LeftShift are 1 and 2 here, unlike Unity, where they are 107 and 304, so a key
        /// given by number maps differently. None is 0 in both.
        /// </summary>
        None, K, LeftShift
    }

    /// <summary>No device here: the stand-in's setters feed what Unity would read from mouse and keyboard.</summary>
    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<int> buttons = new HashSet<int>();

        public static Vector3 mousePosition { get; set; }

        /// <summary>
        /// An axis that was never set gives 0 here, unlike Unity, which throws ArgumentException
        /// for an axis that is not set up. The value comes back exactly as set, with none of
        /// Unity's smoothing, and GetAxisRaw returns the same value.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0;
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);
        public static bool GetKey(KeyCode key) => held.Contains(key) || down.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButton(int button) => buttons.Contains(button);

        /// <summary>Stand-in only: holds an axis at a value until it is set again.</summary>
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        /// <summary>Stand-in only: holds a key down or lets it go.</summary>
        public static void SetKey(KeyCode key, bool isDown)
        {
            if (isDown)
            {
                pressed.Add(key);
            }
            else
            {
                held.Remove(key);
            }
        }

        /// <summary>Stand-in only: the key goes down in the next frame and up after it.</summary>
        public static void PressKey(KeyCode key)
        {
            pressed.Add(key);
            tapped.Add(key);
        }

        static readonly HashSet<KeyCode> tapped = new HashSet<KeyCode>();

        /// <summary>Stand-in only: holds a mouse button down or lets it go.</summary>
        public static void SetMouseButton(int button, bool isDown)
        {
            if (isDown)
            {
                buttons.Add(button);
            }
            else
            {
                buttons.Remove(button);
            }
        }

        internal static void BeginFrame()
        {
            foreach (KeyCode key in down)
            {
                if (tapped.Remove(key))
                {
                    held.Remove(key);
                }
            }
            down.Clear();
            foreach (KeyCode key in pressed)
            {
                if (held.Add(key))
                {
                    down.Add(key);
                }
            }
            pressed.Clear();
        }

        internal static void Reset()
        {
            axes.Clear();
            held.Clear();
            pressed.Clear();
            down.Clear();
            tapped.Clear();
            buttons.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public enum CursorLockMode
    {
        None, Locked, Confined
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
    }
}
