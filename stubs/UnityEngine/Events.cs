// Stand-in for part of the Unity engine: UnityEngine.Events (UnityAction, UnityEvent, UnityEvent<T0>).
// Listeners added at run time, as AddListener does in Unity; Instantiate does not copy them. The calls a scene
// sets in the inspector (persistent calls) come from the host through AddPersistentListener: they run before
// the run-time listeners and RemoveAllListeners leaves them, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> m_Persistent = new List<Delegate>();
        internal readonly List<Delegate> m_Listeners = new List<Delegate>();
        public void RemoveAllListeners() { m_Listeners.Clear(); }

        internal Delegate[] Calls()
        {
            var all = new List<Delegate>(m_Persistent);
            all.AddRange(m_Listeners);
            return all.ToArray();
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddPersistentListener(UnityAction call) { m_Persistent.Add(call); }
        public void AddListener(UnityAction call) { m_Listeners.Add(call); }
        public void RemoveListener(UnityAction call) { m_Listeners.Remove(call); }
        public void Invoke()
        {
            foreach (Delegate d in Calls()) ((UnityAction)d)();
        }
    }

    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddPersistentListener(UnityAction<T0> call) { m_Persistent.Add(call); }
        public void AddListener(UnityAction<T0> call) { m_Listeners.Add(call); }
        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Calls()) ((UnityAction<T0>)d)(arg0);
        }
    }
}
