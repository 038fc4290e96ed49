// Stand-in for part of the Unity engine: Component and Behaviour (the enabled flag and its OnEnable/OnDisable).
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        [ThreadStatic] static GameObject s_Owner;
        internal GameObject m_GameObject;
        internal bool m_Awoken;    // Awake has run (the object was live and active once)
        internal bool m_Running;   // OnEnable has run and OnDisable has not since

        protected Component() { m_GameObject = s_Owner; }

        internal static Component Create(Type type, GameObject owner)
        {
            GameObject saved = s_Owner;
            s_Owner = owner;
            try { return (Component)Activator.CreateInstance(type, true); }
            finally { s_Owner = saved; }
        }

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.m_Transform; } }
        /// <summary>
        /// In this stub, tag can only be read, while Unity's Component.tag also sets the tag of the
        /// component's GameObject.
        /// </summary>
        public string tag { get { return m_GameObject.tag; } }
        public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }
        internal override string GetName() { return m_GameObject != null ? m_GameObject.name : base.GetName(); }
        internal override void SetName(string value) { if (m_GameObject != null) m_GameObject.name = value; else base.SetName(value); }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }

        // Engine-side lifecycle; MonoBehaviour turns these into the script messages.
        internal virtual bool IsEnabledFlag { get { return true; } }
        internal virtual void OnAwakeInternal() { }
        internal virtual void OnEnableInternal() { }
        internal virtual void OnDisableInternal() { }
        internal virtual void OnDestroyInternal() { }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            Lifecycle.Disable(this);
            if (m_Awoken) OnDestroyInternal();
            m_GameObject.m_Components.Remove(this);
            base.DestroyNow();
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (value) Lifecycle.Activate(m_GameObject);
                else Lifecycle.Disable(this);
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject.activeInHierarchy; } }
        internal override bool IsEnabledFlag { get { return m_Enabled; } }
    }
}
