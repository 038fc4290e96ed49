// Stand-in for part of the Unity engine: MonoBehaviour (script messages found by reflection on the
// most-derived type, coroutines, Invoke/CancelInvoke, print).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal readonly Messages m_Messages;
        internal bool m_Started;

        public MonoBehaviour()
        {
            m_Messages = Messages.For(GetType());
            Engine.RegisterBehaviour(this);
        }

        internal override void OnAwakeInternal() { Send(m_Messages.Awake); }
        internal override void OnEnableInternal()
        {
            if (!m_Started) Engine.QueueStart(this);
            Send(m_Messages.OnEnable);
        }
        internal override void OnDisableInternal() { Send(m_Messages.OnDisable); }
        internal override void OnDestroyInternal()
        {
            Scheduler.StopAll(this);
            Scheduler.CancelInvoke(this, null);
            Send(m_Messages.OnDestroy);
        }
        // A GameObject that goes inactive stops the coroutines of all its scripts (a disabled script keeps them).
        internal void OnDeactivated() { Scheduler.StopAll(this); }

        internal void Send(MethodInfo m, params object[] args)
        {
            if (m == null) return;
            object result;
            try { result = m.Invoke(this, args.Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return; }
            IEnumerator routine = result as IEnumerator;
            if (routine != null) StartCoroutine(routine);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!m_GameObject.activeInHierarchy || !m_GameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Scheduler.Start(this, routine);
        }
        public void StopCoroutine(IEnumerator routine) { Scheduler.Stop(this, routine); }
        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.m_Owner == this) Scheduler.Stop(routine); }

        // Runs the method (any visibility, no parameters) after that much scaled time.
        public void Invoke(string methodName, float time) { Scheduler.Invoke(this, methodName, time); }
        public void CancelInvoke(string methodName) { Scheduler.CancelInvoke(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }

    // The messages a script type answers, looked up once per type, public or private, the most derived first.
    internal sealed class Messages
    {
        static readonly Dictionary<Type, Messages> s_Cache = new Dictionary<Type, Messages>();
        public MethodInfo Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy;
        public MethodInfo OnApplicationPause, OnApplicationQuit, OnTriggerEnter, OnTriggerExit;

        public static Messages For(Type t)
        {
            Messages m;
            if (s_Cache.TryGetValue(t, out m)) return m;
            m = new Messages
            {
                Awake = Find(t, "Awake"), OnEnable = Find(t, "OnEnable"), Start = Find(t, "Start"),
                FixedUpdate = Find(t, "FixedUpdate"), Update = Find(t, "Update"), LateUpdate = Find(t, "LateUpdate"),
                OnDisable = Find(t, "OnDisable"), OnDestroy = Find(t, "OnDestroy"),
                OnApplicationPause = Find(t, "OnApplicationPause", typeof(bool)), OnApplicationQuit = Find(t, "OnApplicationQuit"),
                OnTriggerEnter = Find(t, "OnTriggerEnter", typeof(Collider)), OnTriggerExit = Find(t, "OnTriggerExit", typeof(Collider)),
            };
            s_Cache[t] = m;
            return m;
        }

        internal static MethodInfo Find(Type t, string name, params Type[] args)
        {
            for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo mi = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
                if (mi != null && !mi.IsGenericMethodDefinition) return mi;
            }
            return null;
        }
    }
}
