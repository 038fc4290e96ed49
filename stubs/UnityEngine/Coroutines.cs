// Stand-in for part of the Unity engine: coroutines and the yield instructions the game uses
// (null, WaitForSeconds, WaitForSecondsRealtime, WaitForEndOfFrame, a nested Coroutine or IEnumerator),
// plus the scheduler that resumes them on the simulated frame loop and runs Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    // Counts unscaled time, so it runs on while Time.timeScale is 0.
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_Until;
        public WaitForSecondsRealtime(float time) { m_Until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_Until; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, Custom, EndOfFrame, Child }
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal bool m_Done;
        internal Wait m_Wait;
        internal int m_Frame;        // earliest frame to resume in
        internal float m_Until;      // scaled time for WaitForSeconds
        internal CustomYieldInstruction m_Custom;
        internal List<Coroutine> m_Waiters;
        internal Coroutine() { }
    }

    internal static class Scheduler
    {
        static readonly List<Coroutine> s_Running = new List<Coroutine>();
        static bool s_InEndOfFrame;

        sealed class Timer { public MonoBehaviour owner; public string method; public float at; }
        static readonly List<Timer> s_Timers = new List<Timer>();

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { m_Owner = owner, m_Routine = routine };
            s_Running.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            while (true)
            {
                if (c.m_Done) return;
                bool more;
                try { more = c.m_Routine.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; }
                if (c.m_Done) return;   // stopped from inside
                if (!more) { Finish(c); return; }

                object y = c.m_Routine.Current;
                c.m_Frame = Time.frameCount + 1;
                if (y is WaitForSeconds)
                {
                    c.m_Wait = Coroutine.Wait.Seconds;
                    c.m_Until = Time.time + ((WaitForSeconds)y).m_Seconds;
                }
                else if (y is WaitForEndOfFrame)
                {
                    c.m_Wait = Coroutine.Wait.EndOfFrame;
                    c.m_Frame = s_InEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
                }
                else if (y is CustomYieldInstruction)
                {
                    c.m_Wait = Coroutine.Wait.Custom;
                    c.m_Custom = (CustomYieldInstruction)y;
                }
                else if (y is Coroutine || y is IEnumerator)
                {
                    Coroutine child = y as Coroutine ?? Start(c.m_Owner, (IEnumerator)y);
                    if (child.m_Done) continue;   // a finished child lets the parent go on at once
                    c.m_Wait = Coroutine.Wait.Child;
                    (child.m_Waiters ?? (child.m_Waiters = new List<Coroutine>())).Add(c);
                }
                else c.m_Wait = Coroutine.Wait.Frame;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.m_Done = true;
            if (c.m_Waiters == null) return;
            foreach (Coroutine w in c.m_Waiters.ToArray())
                if (!w.m_Done && w.m_Wait == Coroutine.Wait.Child) Advance(w);
        }

        public static void Stop(Coroutine c) { c.m_Done = true; }

        public static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in s_Running)
                if (c.m_Owner == (object)owner && c.m_Routine == routine) c.m_Done = true;
        }

        public static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_Running)
                if (c.m_Owner == (object)owner) c.m_Done = true;
        }

        // After Update: yield null, WaitForSeconds, custom instructions; and due Invoke timers.
        public static void RunUpdatePhase()
        {
            foreach (Timer t in s_Timers.ToArray())
            {
                if (Time.time < t.at || !s_Timers.Contains(t)) continue;
                s_Timers.Remove(t);
                if (t.owner.m_Destroyed) continue;
                MethodInfo m = Messages.Find(t.owner.GetType(), t.method);
                if (m == null) Debug.LogError("Trying to Invoke method: " + t.owner.GetType().Name + "." + t.method + " couldn't be called.");
                else t.owner.Send(m);
            }

            int frame = Time.frameCount;
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (c.m_Done || c.m_Frame > frame) continue;
                if ((c.m_Wait == Coroutine.Wait.Frame)
                    || (c.m_Wait == Coroutine.Wait.Seconds && Time.time >= c.m_Until)
                    || (c.m_Wait == Coroutine.Wait.Custom && !KeepWaiting(c)))
                    Advance(c);
            }
            s_Running.RemoveAll(c => c.m_Done);
        }

        static bool KeepWaiting(Coroutine c)
        {
            try { return c.m_Custom.keepWaiting; }
            catch (Exception e) { Debug.LogException(e); c.m_Done = true; return true; }
        }

        public static void RunEndOfFramePhase()
        {
            s_InEndOfFrame = true;
            int frame = Time.frameCount;
            foreach (Coroutine c in s_Running.ToArray())
                if (!c.m_Done && c.m_Wait == Coroutine.Wait.EndOfFrame && c.m_Frame <= frame) Advance(c);
            s_InEndOfFrame = false;
            s_Running.RemoveAll(c => c.m_Done);
        }

        public static void Invoke(MonoBehaviour owner, string method, float delay)
        {
            s_Timers.Add(new Timer { owner = owner, method = method, at = Time.time + delay });
        }

        public static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_Timers.RemoveAll(t => t.owner == (object)owner && (method == null || t.method == method));
        }
    }
}
