// Stand-in for part of the Unity engine: GameObject (components, active state, tag, layer, scene membership).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal Transform m_Transform;
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_Active = true;
        internal SceneData m_Scene;   // only meaningful on a root: a child is in its root's scene
        string m_Tag = "Untagged";

        public GameObject(string name) : this(name, true)
        {
            m_Scene = SceneManagement.SceneManager.SceneForNewObject();
            m_Scene.roots.Add(this);
            Lifecycle.Activate(this);
        }

        // A bare object with a Transform, in no scene (Instantiate places its clones itself).
        internal GameObject(string name, bool bare)
        {
            this.name = name;
            m_Transform = (Transform)Component.Create(typeof(Transform), this);
            m_Components.Add(m_Transform);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }

        /// <summary>
        /// Any int is stored here with no check; Unity accepts only layers 0 to 31 and logs an
        /// error for any other value.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag, and null becomes "Untagged"; Unity throws a
        /// UnityException when the tag is not one defined in the project.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }
        /// <summary>
        /// A tag that is not defined simply compares unequal here, while Unity logs an error that
        /// the tag is not defined.
        /// </summary>
        public bool CompareTag(string tag) { return m_Tag == tag; }

        public bool activeSelf { get { return m_Active; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_Active) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            bool was = activeInHierarchy;
            m_Active = value;
            bool now = activeInHierarchy;
            if (was && !now) Lifecycle.Deactivate(this);
            else if (!was && now) Lifecycle.Activate(this);
        }

        public Scene scene { get { return new Scene(RootScene); } }

        internal SceneData RootScene
        {
            get
            {
                Transform t = m_Transform;
                while (t.m_Parent != null) t = t.m_Parent;
                return t.m_GameObject.m_Scene;
            }
        }
        internal bool IsAsset { get { SceneData s = RootScene; return s != null && s.isAsset; } }
        // Live: part of the running game (in a scene, not a prefab, not destroyed). Only live objects get messages.
        internal bool IsLive { get { SceneData s = RootScene; return !m_Destroyed && s != null && !s.isAsset; } }

        internal void MoveRootToScene(SceneData target)
        {
            if (m_Scene == target) return;
            if (m_Scene != null) m_Scene.roots.Remove(this);
            m_Scene = target;
            if (target != null) target.roots.Add(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            // RequireComponent: the required components come first, as Unity adds them.
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!req.m_Type.IsAbstract && GetComponent(req.m_Type) == null) AddComponent(req.m_Type);

            if (type == typeof(RectTransform) || type == typeof(Transform))
            {
                if (type == typeof(RectTransform) && !(m_Transform is RectTransform)) m_Transform.BecomeRect();
                return m_Transform;
            }
            Component c = Component.Create(type, this);
            m_Components.Add(c);
            Lifecycle.Activate(this);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && c is T) list.Add((T)(object)c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            if (includeInactive || activeInHierarchy) Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            foreach (Component c in go.m_Components)
                if (!c.m_Destroyed && c is T) list.Add((T)(object)c);
            foreach (Transform child in go.m_Transform.m_Children)
                if (includeInactive || child.m_GameObject.m_Active) Collect(child.m_GameObject, includeInactive, list);
        }

        // Unity 2018: only active objects are searched.
        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!t.m_GameObject.activeInHierarchy) continue;
                T found = t.m_GameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            for (int i = m_Transform.m_Children.Count - 1; i >= 0; i--) m_Transform.m_Children[i].m_GameObject.DestroyNow();
            foreach (Component c in m_Components.ToArray()) c.DestroyNow();
            if (m_Transform.m_Parent != null) m_Transform.m_Parent.m_Children.Remove(m_Transform);
            else if (m_Scene != null) m_Scene.roots.Remove(this);
            base.DestroyNow();
        }
    }
}
