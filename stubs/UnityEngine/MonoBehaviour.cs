// Stand-in for the Unity engine: scripts, their coroutines and invokes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal readonly List<Invocation> invokes = new List<Invocation>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // This stub does not check whether the owning game object is active, and it always
            // records the coroutine and runs its first step. Unity logs an error and does not
            // start a coroutine on an inactive game object.
            var co = new Coroutine(routine);
            coroutines.Add(co);
            co.Advance();
            return co;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine((IEnumerator)Scene.Send(this, methodName));
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (ReferenceEquals(co.routine, routine))
                {
                    co.Stop();
                }
            }
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine?.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                co.Stop();
            }
        }

        public void Invoke(string methodName, float time)
        {
            invokes.Add(new Invocation { method = methodName, due = Time.time + time });
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            invokes.Add(new Invocation { method = methodName, due = Time.time + time, rate = repeatRate });
        }

        public void CancelInvoke()
        {
            invokes.Clear();
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }

        internal class Invocation
        {
            public string method;
            public float due;
            public float rate;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly IEnumerator routine;
        internal bool finished;
        object wait;
        int stamp;
        float resumeAt;

        internal Coroutine(IEnumerator routine)
        {
            this.routine = routine;
        }

        internal void Stop()
        {
            finished = true;
        }

        internal bool Ready
        {
            get
            {
                if (finished || stamp >= Scene.updateStamp)
                {
                    return false;
                }
                switch (wait)
                {
                    case WaitForSeconds _:
                        return Time.time >= resumeAt;
                    case AsyncOperation op:
                        return op.isDone;
                    case Coroutine co:
                        return co.finished;
                    default:
                        return true;
                }
            }
        }

        internal void Advance()
        {
            finished = false;
            try
            {
                if (!routine.MoveNext())
                {
                    finished = true;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                finished = true;
                return;
            }
            wait = routine.Current;
            stamp = Scene.updateStamp;
            if (wait is WaitForSeconds w)
            {
                resumeAt = Time.time + w.seconds;
            }
        }
    }
}
