// Stand-in for part of the Unity engine: when Awake, OnEnable and OnDisable happen as objects are
// created, activated, enabled and deactivated. While a scene builder or an Instantiate runs, Awake and
// OnEnable wait until it returns, so they see every field the builder (or the clone) has set.
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        static int s_DeferDepth;
        static readonly List<GameObject> s_Pending = new List<GameObject>();

        public static void BeginDefer() { s_DeferDepth++; }

        public static void EndDefer()
        {
            if (--s_DeferDepth > 0) return;
            while (s_Pending.Count > 0)
            {
                GameObject[] pending = s_Pending.ToArray();
                s_Pending.Clear();
                foreach (GameObject go in pending) Activate(go);
            }
        }

        // The object may have become active and live: wake and enable what has not been yet.
        public static void Activate(GameObject go)
        {
            if (go.m_Destroyed || !go.IsLive || !go.activeInHierarchy) return;
            if (s_DeferDepth > 0) { s_Pending.Add(go); return; }
            ActivateTree(go);
        }

        static void ActivateTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy || go.m_Destroyed) return;
                if (c.m_Destroyed) continue;
                if (!c.m_Awoken) { c.m_Awoken = true; c.OnAwakeInternal(); }
                if (!c.m_Running && !c.m_Destroyed && c.IsEnabledFlag && go.activeInHierarchy)
                {
                    c.m_Running = true;
                    c.OnEnableInternal();
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_Active && child.m_Parent == (object)go.m_Transform) ActivateTree(child.m_GameObject);
        }

        // The object went inactive (or left the live world): OnDisable, and its scripts' coroutines stop.
        public static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                Disable(c);
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) mb.OnDeactivated();
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_Active) Deactivate(child.m_GameObject);
        }

        // OnDisable, if OnEnable ran and OnDisable has not since.
        public static void Disable(Component c)
        {
            if (!c.m_Running) return;
            c.m_Running = false;
            c.OnDisableInternal();
        }
    }
}
