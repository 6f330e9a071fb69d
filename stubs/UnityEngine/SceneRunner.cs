// Stand-in only: the player loop that Unity runs. The tests and the start program call it.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// Runs the scene's frames as Unity's player loop does: Start, FixedUpdate, Update, coroutines,
    /// invokes, LateUpdate, cameras, OnRenderObject, OnGUI, then the objects destroyed that frame.
    /// </summary>
    public static class SceneRunner
    {
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static volatile bool stopRequested;

        /// <summary>Runs this many frames at once, each one frame step of sim time.</summary>
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
        }

        /// <summary>Runs frames until this much sim time has passed.</summary>
        public static void StepSeconds(float seconds)
        {
            float end = Time.time + seconds;
            while (Time.time < end - 1e-5f)
            {
                Frame();
            }
        }

        /// <summary>Runs in real time for the given seconds, or until Stop when it is null.</summary>
        public static void Run(double? seconds = null)
        {
            stopRequested = false;
            var clock = Stopwatch.StartNew();
            double simulated = 0;
            while (!stopRequested && (seconds is null || clock.Elapsed.TotalSeconds < seconds))
            {
                Frame();
                simulated += FrameStep;
                int wait = (int)((simulated - clock.Elapsed.TotalSeconds) * 1000);
                if (wait > 0)
                {
                    Thread.Sleep(wait);
                }
            }
        }

        /// <summary>Ends Run; safe from any thread.</summary>
        public static void Stop()
        {
            stopRequested = true;
        }

        /// <summary>Queues an action for the start of the next frame, on the loop's thread.</summary>
        public static void Post(Action action)
        {
            posted.Enqueue(action);
        }

        /// <summary>Sends OnApplicationQuit, then OnDisable and OnDestroy, to every script.</summary>
        public static void Quit()
        {
            Scene.Broadcast("OnApplicationQuit", b => b.gameObject.activeInHierarchy);
            Scene.Broadcast("OnDisable", b => b.awoken && b.enabledSelf && b.gameObject.activeInHierarchy);
            Scene.Broadcast("OnDestroy", b => b.awoken);
            Scene.playing = false;
        }

        /// <summary>Sends OnDrawGizmos to every script of an active object, as the editor's Scene view would.</summary>
        public static void DrawGizmos()
        {
            Drawn.gizmos.Clear();
            Scene.Broadcast("OnDrawGizmos", b => b.gameObject.activeInHierarchy);
        }

        /// <summary>Empties the scene and the engine's state for the next test.</summary>
        public static void Reset()
        {
            Scene.Clear();
            Time.Reset();
            Input.Reset();
            Event.Reset();
            Drawn.Clear();
            EventSystems.EventSystem.current = null;
            RenderTexture.active = null;
            Application.targetFrameRate = -1;
            Screen.width = 1920;
            Screen.height = 1080;
            while (posted.TryDequeue(out _))
            {
            }
        }

        static float FrameStep => Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 60f;

        static void Frame()
        {
            while (posted.TryDequeue(out Action action))
            {
                action();
            }
            if (!Scene.playing)
            {
                Scene.Begin();
            }
            Time.frameCount++;
            float dt = FrameStep;
            Time.unscaledTime += dt;
            Input.BeginFrame();
            Time.time = Time.unscaledTime;
            Time.deltaTime = dt;

            RunStarts();
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.unscaledTime + 1e-6f)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.time = Time.fixedTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Scene.Broadcast("FixedUpdate", Updatable);
            }
            Time.time = Time.unscaledTime;
            Time.deltaTime = dt;

            Scene.updateStamp++;
            Scene.Broadcast("Update", Updatable);
            RunCoroutines();
            RunInvokes();
            Scene.Broadcast("LateUpdate", Updatable);
            Camera.RenderAll();
            lock (Drawn.glVertices)
            {
                Drawn.glVertices.Clear();
            }
            Scene.Broadcast("OnRenderObject", Updatable);
            Event.Dispatch();
            Scene.FlushDestroyed();
        }

        static bool Updatable(MonoBehaviour b) => b.started && b.enabledSelf && b.gameObject.activeInHierarchy;

        static void RunStarts()
        {
            for (int round = 0; round < 100; round++)
            {
                var pending = Scene.behaviours.Where(b => !b.started && b.awoken && b.enabledSelf && !b.destroyed && b.gameObject.activeInHierarchy).ToList();
                if (pending.Count == 0)
                {
                    return;
                }
                foreach (var b in pending)
                {
                    if (!b.started && !b.destroyed)
                    {
                        b.started = true;
                        Scene.Send(b, "Start");
                    }
                }
            }
        }

        static void RunCoroutines()
        {
            foreach (var b in Scene.behaviours.ToList())
            {
                if (b.destroyed || !b.gameObject.activeInHierarchy)
                {
                    continue;
                }
                foreach (Coroutine co in b.coroutines.ToList())
                {
                    if (co.Ready)
                    {
                        co.Advance();
                    }
                }
                b.coroutines.RemoveAll(co => co.finished);
            }
        }

        static void RunInvokes()
        {
            foreach (var b in Scene.behaviours.ToList())
            {
                if (b.destroyed || !b.gameObject.activeInHierarchy)
                {
                    continue;
                }
                foreach (var call in b.invokes.ToList())
                {
                    if (Time.time + 1e-5f < call.due)
                    {
                        continue;
                    }
                    if (call.rate > 0)
                    {
                        call.due += call.rate;
                    }
                    else
                    {
                        b.invokes.Remove(call);
                    }
                    Scene.Send(b, call.method);
                }
            }
        }
    }
}
