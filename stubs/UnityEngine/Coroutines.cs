// Stand-in for the engine's coroutine scheduler and timed Invoke, plus the yield instructions the game uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class WaitForSeconds
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForSecondsRealtime
    {
        internal readonly float Seconds;

        public WaitForSecondsRealtime(float time)
        {
            Seconds = time;
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour Owner;
        internal string MethodName;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal bool Done;
        // What the routine waits for: a frame number, a time (scaled or real), the end of a frame or another coroutine.
        internal int ResumeFrame;
        internal double ResumeTime = double.MinValue;
        internal bool Realtime;
        internal bool EndOfFrame;
        internal Coroutine WaitingFor;
    }

    public static partial class Engine
    {
        private sealed class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string MethodName;
            public double Due;
            public float Rate;
            public bool Cancelled;
        }

        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();

        // Runs the routine at once up to its first yield, as the engine does.
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                // Unity logs this case as an error; this stub logs it only as a warning. Both
                // return no coroutine.
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { Owner = owner, MethodName = methodName };
            co.Stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(Predicate<Coroutine> match)
        {
            foreach (Coroutine co in coroutines)
            {
                if (match(co))
                {
                    co.Done = true;
                }
            }
            coroutines.RemoveAll(co => co.Done);
        }

        private static void Advance(Coroutine co)
        {
            while (!co.Done)
            {
                IEnumerator top = co.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.Done = true;
                    return;
                }
                if (co.Done)
                {
                    return;
                }
                if (!moved)
                {
                    co.Stack.Pop();
                    if (co.Stack.Count == 0)
                    {
                        co.Done = true;
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    co.Stack.Push(nested);
                    continue;
                }
                co.ResumeFrame = frame + 1;
                co.ResumeTime = double.MinValue;
                co.EndOfFrame = current is WaitForEndOfFrame;
                co.WaitingFor = current as Coroutine;
                if (current is WaitForSeconds wait)
                {
                    co.ResumeTime = Time.timeD + wait.Seconds;
                    co.Realtime = false;
                }
                else if (current is WaitForSecondsRealtime waitReal)
                {
                    co.ResumeTime = Time.unscaledTimeD + waitReal.Seconds;
                    co.Realtime = true;
                }
                return;
            }
        }

        private static bool Ready(Coroutine co)
        {
            if (co.Done || co.EndOfFrame || frame < co.ResumeFrame)
            {
                return false;
            }
            if (co.WaitingFor != null)
            {
                return co.WaitingFor.Done;
            }
            // A small tolerance keeps sums of frame times from missing a wait by one frame through rounding.
            double now = co.Realtime ? Time.unscaledTimeD : Time.timeD;
            return now + 1e-6 >= co.ResumeTime;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.Done || co.Owner.destroyed)
                {
                    continue;
                }
                if (endOfFrame ? co.EndOfFrame : Ready(co))
                {
                    co.EndOfFrame = false;
                    Advance(co);
                }
            }
            coroutines.RemoveAll(co => co.Done);
        }

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float time, float rate)
        {
            invokes.Add(new InvokeEntry { Owner = owner, MethodName = methodName, Due = Time.timeD + time, Rate = rate });
        }

        // A repeating call that fell behind (a long frame) is made once for each period that passed;
        // the calls of a destroyed behaviour lapse here.
        private static void RunInvokes()
        {
            foreach (InvokeEntry entry in invokes.ToArray())
            {
                while (!entry.Cancelled && !entry.Owner.destroyed && Time.timeD + 1e-6 >= entry.Due)
                {
                    if (entry.Rate > 0f)
                    {
                        entry.Due += entry.Rate;
                    }
                    else
                    {
                        entry.Cancelled = true;
                    }
                    MethodInfo method = FindMethod(entry.Owner, entry.MethodName, 0);
                    if (method == null)
                    {
                        Debug.LogError("Trying to Invoke method: " + entry.MethodName + " couldn't be called.");
                        entry.Cancelled = true;
                        break;
                    }
                    Call(entry.Owner, method, null);
                }
            }
            invokes.RemoveAll(entry => entry.Cancelled || entry.Owner.destroyed);
        }
    }
}
