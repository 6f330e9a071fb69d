// Stand-in for the Unity engine: the one scene and how its scripts receive their messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Keeps one static scene: the registered objects, their live scripts in the order they were
    /// registered, and a queue of objects to destroy at the end of a frame. Scripts get Awake and
    /// OnEnable only while playing and only on active objects, and Begin sets playing and wakes the
    /// scripts added before it, all of their Awakes before any OnEnable. Messages are looked up by
    /// name and argument count through reflection, up the class chain below MonoBehaviour, cached
    /// per type, and invoked with thrown exceptions logged instead of passed on. Remove takes
    /// children first, sending OnDisable and OnDestroy to awoken scripts where they apply before
    /// marking them destroyed.
    /// </summary>
    internal static class Scene
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static bool playing;
        internal static int updateStamp;
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static void Clear()
        {
            objects.Clear();
            behaviours.Clear();
            destroyQueue.Clear();
            playing = false;
        }

        internal static void Add(GameObject go)
        {
            Transform.version++;
            Register(go);
            foreach (var b in BehavioursIn(go).ToList())
            {
                Wake(b);
            }
        }

        static void Register(GameObject go)
        {
            if (!objects.Contains(go))
            {
                objects.Add(go);
            }
            foreach (Component c in go.components)
            {
                if (c is MonoBehaviour b && !behaviours.Contains(b))
                {
                    behaviours.Add(b);
                }
            }
            foreach (Transform child in go.transform)
            {
                Register(child.gameObject);
            }
        }

        internal static void AddBehaviour(MonoBehaviour b)
        {
            behaviours.Add(b);
            Wake(b);
        }

        internal static IEnumerable<MonoBehaviour> BehavioursIn(GameObject go)
        {
            foreach (Component c in go.components)
            {
                if (c is MonoBehaviour b && !b.destroyed)
                {
                    yield return b;
                }
            }
            foreach (Transform child in go.transform)
            {
                foreach (var b in BehavioursIn(child.gameObject))
                {
                    yield return b;
                }
            }
        }

        /// <summary>Awake, then OnEnable, for a script whose object is active while playing.</summary>
        static void Wake(MonoBehaviour b)
        {
            if (!playing || b.awoken || b.destroyed || !b.gameObject.activeInHierarchy)
            {
                return;
            }
            b.awoken = true;
            Send(b, "Awake");
            if (b.enabledSelf && !b.destroyed)
            {
                Send(b, "OnEnable");
            }
        }

        internal static void Begin()
        {
            playing = true;
            var all = behaviours.ToList();
            foreach (var b in all)
            {
                if (!b.awoken && !b.destroyed && b.gameObject.activeInHierarchy)
                {
                    b.awoken = true;
                    Send(b, "Awake");
                }
            }
            foreach (var b in all)
            {
                if (b.awoken && b.enabledSelf && !b.destroyed && b.gameObject.activeInHierarchy)
                {
                    Send(b, "OnEnable");
                }
            }
        }

        internal static void Activate(GameObject go)
        {
            foreach (var b in BehavioursIn(go).ToList())
            {
                if (!b.gameObject.activeInHierarchy || !playing)
                {
                    continue;
                }
                if (!b.awoken)
                {
                    Wake(b);
                }
                else if (b.enabledSelf)
                {
                    Send(b, "OnEnable");
                }
            }
        }

        internal static void Deactivate(MonoBehaviour b)
        {
            if (b.awoken && b.enabledSelf)
            {
                Send(b, "OnDisable");
            }
            foreach (Coroutine co in b.coroutines)
            {
                co.Stop();
            }
            b.coroutines.Clear();
        }

        internal static void Remove(GameObject go)
        {
            foreach (Transform child in go.transform)
            {
                Remove(child.gameObject);
            }
            foreach (Component c in go.components.ToList())
            {
                RemoveComponent(c);
            }
            go.transform.parentTransform?.children.Remove(go.transform);
            go.destroyed = true;
            objects.Remove(go);
        }

        internal static void RemoveComponent(Component c)
        {
            if (c.destroyed)
            {
                return;
            }
            if (c is MonoBehaviour b)
            {
                if (b.awoken && b.enabledSelf && b.gameObject.activeInHierarchy)
                {
                    Send(b, "OnDisable");
                }
                if (b.awoken)
                {
                    Send(b, "OnDestroy");
                }
                b.coroutines.Clear();
                behaviours.Remove(b);
            }
            c.destroyed = true;
            if (!(c is Transform))
            {
                c.gameObject.components.Remove(c);
            }
        }

        /// <summary>Calls the message on the script's class or its bases, public or not; an exception is logged.</summary>
        internal static object Send(MonoBehaviour b, string message, params object[] args)
        {
            MethodInfo method = Find(b.GetType(), message, args.Length);
            if (method is null)
            {
                return null;
            }
            try
            {
                return method.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static bool Has(MonoBehaviour b, string message, int argCount = 0) => Find(b.GetType(), message, argCount) != null;

        static MethodInfo Find(Type type, string name, int argCount)
        {
            lock (methods)
            {
                if (!methods.TryGetValue((type, name, argCount), out MethodInfo method))
                {
                    for (Type t = type; t != null && method is null && t != typeof(MonoBehaviour); t = t.BaseType)
                    {
                        method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                            .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
                    }
                    methods[(type, name, argCount)] = method;
                }
                return method;
            }
        }

        /// <summary>Sends a message to every live script that the filter accepts, in the order they were added.</summary>
        internal static void Broadcast(string message, Func<MonoBehaviour, bool> filter, params object[] args)
        {
            foreach (var b in behaviours.ToList())
            {
                if (!b.destroyed && filter(b) && Has(b, message, args.Length))
                {
                    Send(b, message, args);
                }
            }
        }

        internal static void FlushDestroyed()
        {
            var queued = destroyQueue.ToList();
            destroyQueue.Clear();
            foreach (Object o in queued)
            {
                Object.DestroyImmediate(o);
            }
        }
    }
}
