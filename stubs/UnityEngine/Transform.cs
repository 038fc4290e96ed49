// Stand-in for part of the Unity engine: Transform and RectTransform (hierarchy, local and world
// position/rotation/scale composed through the parent chain, reparenting that moves scenes).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        [SerializeField] internal Vector3 m_LocalPosition;
        [SerializeField] internal Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] internal Vector3 m_LocalScale = Vector3.one;
        internal Transform m_Parent;
        internal List<Transform> m_Children = new List<Transform>();

        protected Transform() { }

        // World placement is cached and recomputed after a change here or above (as Unity's hierarchy does).
        bool m_WorldValid;
        Affine m_World;
        Quaternion m_WorldRotation;
        Vector3 m_WorldScale;
        internal int m_Version;
        static int s_Version;

        internal void Invalidate()
        {
            if (!m_WorldValid) return;   // its children are stale already
            m_WorldValid = false;
            m_Version = ++s_Version;
            foreach (Transform c in m_Children) c.Invalidate();
        }

        void EnsureWorld()
        {
            if (m_WorldValid) return;
            Affine local = Affine.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
            if (m_Parent == null) { m_World = local; m_WorldRotation = m_LocalRotation; m_WorldScale = m_LocalScale; }
            else
            {
                m_Parent.EnsureWorld();
                m_World = Affine.Mul(m_Parent.m_World, local);
                m_WorldRotation = m_Parent.m_WorldRotation * m_LocalRotation;
                // Like Unity's lossyScale, exact only without skew (non-uniform scale under a rotated parent).
                m_WorldScale = Vector3.Scale(m_Parent.m_WorldScale, m_LocalScale);
            }
            m_WorldValid = true;
        }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; Invalidate(); } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = Quaternion.Normalize(value); Invalidate(); } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; Invalidate(); } }
        public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { EnsureWorld(); return m_World.t; }
            set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { EnsureWorld(); return m_WorldRotation; }
            set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }
        public Vector3 lossyScale { get { EnsureWorld(); return m_WorldScale; } }

        /// <summary>
        /// Read-only here; in Unity setting up rotates the transform so its y axis points along the
        /// given vector.
        /// </summary>
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 TransformPoint(Vector3 p) { EnsureWorld(); return m_World.Apply(p); }
        public Vector3 InverseTransformPoint(Vector3 p) { EnsureWorld(); return m_World.Inverse().Apply(p); }
        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
        public int childCount { get { return m_Children.Count; } }
        public Transform GetChild(int index) { return m_Children[index]; }
        public int GetSiblingIndex() { return m_Parent != null ? m_Parent.m_Children.IndexOf(this) : m_GameObject.RootScene.roots.IndexOf(m_GameObject); }

        // Unity's enumerator walks by index, so changing the children while iterating skips rather than throws.
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < m_Children.Count; i++) yield return m_Children[i];
        }

        // A path of child names separated by '/'.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.m_Children)
                    if (c.m_GameObject.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_Parent) return;
            for (Transform a = p; a != null; a = a.m_Parent)
                if (a == this) { Debug.LogError("Cannot make a transform a child of itself."); return; }

            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            GameObject go = m_GameObject;
            bool wasActive = go.activeInHierarchy, wasLive = go.IsLive;
            SceneData oldScene = go.RootScene;

            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            else go.MoveRootToScene(null);
            m_Parent = p;
            if (p != null) { p.m_Children.Add(this); go.m_Scene = null; }
            else go.MoveRootToScene(oldScene);
            m_WorldValid = true;   // force the walk: the cached placement belonged to the old parent
            Invalidate();

            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }

            bool isActive = go.activeInHierarchy, isLive = go.IsLive;
            bool was = wasActive && wasLive, now = isActive && isLive;
            if (was && !now) Lifecycle.Deactivate(go);
            else if (now && !was) Lifecycle.Activate(go);
        }

        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : rotation * translation;
        }

        public void Rotate(Vector3 eulers) { localRotation = m_LocalRotation * Quaternion.Euler(eulers); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 d = worldPosition - position;
            if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, Vector3.up);
        }

        // AddComponent<RectTransform> turns the object's Transform into a RectTransform, as Unity does.
        internal void BecomeRect()
        {
            var rt = (RectTransform)Create(typeof(RectTransform), m_GameObject);
            rt.m_LocalPosition = m_LocalPosition;
            rt.m_LocalRotation = m_LocalRotation;
            rt.m_LocalScale = m_LocalScale;
            rt.m_Parent = m_Parent;
            rt.m_Children = m_Children;
            rt.m_Awoken = m_Awoken;
            rt.m_Running = m_Running;
            if (m_Parent != null) m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = rt;
            foreach (Transform c in m_Children) c.m_Parent = rt;
            rt.m_WorldValid = true;
            rt.Invalidate();
            int i = m_GameObject.m_Components.IndexOf(this);
            m_GameObject.m_Components[i] = rt;
            m_GameObject.m_Transform = rt;
            m_Destroyed = true;
        }
    }

    // Anchors are taken as a point at the parent's pivot: anchoredPosition is the local x/y and the
    // size is sizeDelta.
    public sealed class RectTransform : Transform
    {
        [SerializeField] Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        RectTransform() { }

        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }
        public Vector2 anchoredPosition
        {
            get { return new Vector2(m_LocalPosition.x, m_LocalPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, m_LocalPosition.z); }
        }
        public Rect rect { get { return new Rect(-m_Pivot.x * m_SizeDelta.x, -m_Pivot.y * m_SizeDelta.y, m_SizeDelta.x, m_SizeDelta.y); } }

        public Vector2 offsetMin
        {
            get { Vector2 a = anchoredPosition; return new Vector2(a.x - m_SizeDelta.x * m_Pivot.x, a.y - m_SizeDelta.y * m_Pivot.y); }
            set
            {
                Vector2 d = value - offsetMin;
                m_SizeDelta = m_SizeDelta - d;
                anchoredPosition = anchoredPosition + new Vector2(d.x * (1f - m_Pivot.x), d.y * (1f - m_Pivot.y));
            }
        }
        public Vector2 offsetMax
        {
            get { Vector2 a = anchoredPosition; return new Vector2(a.x + m_SizeDelta.x * (1f - m_Pivot.x), a.y + m_SizeDelta.y * (1f - m_Pivot.y)); }
            set
            {
                Vector2 d = value - offsetMax;
                m_SizeDelta = m_SizeDelta + d;
                anchoredPosition = anchoredPosition + new Vector2(d.x * m_Pivot.x, d.y * m_Pivot.y);
            }
        }
    }

    // A 3x4 affine matrix (rotation-scale part m, translation t), for exact composition of the chain.
    internal struct Affine
    {
        public float m00, m01, m02, m10, m11, m12, m20, m21, m22;
        public Vector3 t;

        public static Affine TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Vector3 x = q * new Vector3(s.x, 0, 0), y = q * new Vector3(0, s.y, 0), z = q * new Vector3(0, 0, s.z);
            return new Affine { m00 = x.x, m10 = x.y, m20 = x.z, m01 = y.x, m11 = y.y, m21 = y.z, m02 = z.x, m12 = z.y, m22 = z.z, t = pos };
        }

        public Vector3 Apply(Vector3 p)
        {
            return new Vector3(m00 * p.x + m01 * p.y + m02 * p.z + t.x, m10 * p.x + m11 * p.y + m12 * p.z + t.y, m20 * p.x + m21 * p.y + m22 * p.z + t.z);
        }

        public static Affine Mul(Affine a, Affine b)
        {
            return new Affine
            {
                m00 = a.m00 * b.m00 + a.m01 * b.m10 + a.m02 * b.m20, m01 = a.m00 * b.m01 + a.m01 * b.m11 + a.m02 * b.m21, m02 = a.m00 * b.m02 + a.m01 * b.m12 + a.m02 * b.m22,
                m10 = a.m10 * b.m00 + a.m11 * b.m10 + a.m12 * b.m20, m11 = a.m10 * b.m01 + a.m11 * b.m11 + a.m12 * b.m21, m12 = a.m10 * b.m02 + a.m11 * b.m12 + a.m12 * b.m22,
                m20 = a.m20 * b.m00 + a.m21 * b.m10 + a.m22 * b.m20, m21 = a.m20 * b.m01 + a.m21 * b.m11 + a.m22 * b.m21, m22 = a.m20 * b.m02 + a.m21 * b.m12 + a.m22 * b.m22,
                t = a.Apply(b.t),
            };
        }

        // A zero scale has no inverse: that axis maps to 0.
        public Affine Inverse()
        {
            float c00 = m11 * m22 - m12 * m21, c01 = m02 * m21 - m01 * m22, c02 = m01 * m12 - m02 * m11;
            float det = m00 * c00 + m10 * c01 + m20 * c02;
            float k = Math.Abs(det) < 1e-20f ? 0f : 1f / det;
            var r = new Affine
            {
                m00 = c00 * k, m01 = c01 * k, m02 = c02 * k,
                m10 = (m12 * m20 - m10 * m22) * k, m11 = (m00 * m22 - m02 * m20) * k, m12 = (m02 * m10 - m00 * m12) * k,
                m20 = (m10 * m21 - m11 * m20) * k, m21 = (m01 * m20 - m00 * m21) * k, m22 = (m00 * m11 - m01 * m10) * k,
            };
            r.t = -new Vector3(r.m00 * t.x + r.m01 * t.y + r.m02 * t.z, r.m10 * t.x + r.m11 * t.y + r.m12 * t.z, r.m20 * t.x + r.m21 * t.y + r.m22 * t.z);
            return r;
        }
    }
}
