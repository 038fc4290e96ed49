// Stand-in for part of the Unity engine: colliders (box, capsule, mesh as a box), Rigidbody (state only),
// LayerMask's layer table, and Physics queries (Raycast, CapsuleCast, CapsuleCastAll) plus the trigger
// events sent each fixed step. No dynamics: bodies are where their transforms put them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints { FreezePosition = 14, FreezeRotation = 112 }

    public sealed class Rigidbody : Component
    {
        [SerializeField] bool m_IsKinematic;
        [SerializeField] bool m_UseGravity = true;
        [SerializeField] RigidbodyConstraints m_Constraints;
        Rigidbody() { }
        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
        public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
        public RigidbodyConstraints constraints { get { return m_Constraints; } set { m_Constraints = value; } }
    }

    public struct LayerMask
    {
        internal static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI",
            null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
            null, null, null, null, null, null, null, null };
        public static int NameToLayer(string layerName) { return Array.IndexOf(s_Names, layerName); }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        // The body's transform when the collider belongs to a Rigidbody, as in Unity.
        public Transform transform
        {
            get
            {
                if (collider == null) return null;
                Rigidbody rb = collider.attachedRigidbody;
                return rb != null ? rb.transform : collider.transform;
            }
        }
    }

    public abstract class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;

        protected Collider() { Physics.s_Colliders.Add(this); }

        /// <summary>
        /// enabled can only be set here, while Unity's Collider.enabled can also be read.
        /// </summary>
        public bool enabled { set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.m_Parent)
                {
                    Rigidbody rb = t.m_GameObject.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        public Bounds bounds
        {
            get { Shape s = WorldShape(); return s == null ? new Bounds(transform.position, Vector3.zero) : new Bounds((s.min + s.max) * 0.5f, s.max - s.min); }
        }
        public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }

        // Enabled, and its object active and live (one walk up the chain).
        internal bool Eligible
        {
            get
            {
                if (!m_Enabled || m_Destroyed) return false;
                Transform t = m_GameObject.m_Transform;
                for (; ; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_Active) return false;
                    if (t.m_Parent == null) break;
                }
                SceneData scene = t.m_GameObject.m_Scene;
                return scene != null && !scene.isAsset;
            }
        }

        // The world shape is kept until the transform chain or the collider's own settings change.
        Shape m_Shape;
        int m_ShapeVersion;
        internal bool m_ShapeDirty = true;
        internal Shape WorldShape()
        {
            Transform t = transform;
            Vector3 unused = t.position;   // brings the transform's cache (and version) up to date
            if (m_ShapeDirty || m_ShapeVersion != t.m_Version || this is MeshCollider)
            {
                m_Shape = BuildShape();
                m_ShapeVersion = t.m_Version;
                m_ShapeDirty = false;
            }
            return m_Shape;
        }
        internal abstract Shape BuildShape();

        internal static Shape Box(Transform t, Vector3 center, Vector3 size)
        {
            Quaternion r = t.rotation;
            Vector3 s = t.lossyScale;
            var b = new BoxShape
            {
                c = t.TransformPoint(center),
                ax = new[] { r * Vector3.right, r * Vector3.up, r * Vector3.forward },
                h = new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) * 0.5f,
            };
            b.Finish();
            return b;
        }
    }

    public sealed class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;
        BoxCollider() { }
        public Vector3 center { get { return m_Center; } set { m_Center = value; m_ShapeDirty = true; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; m_ShapeDirty = true; } }
        internal override Shape BuildShape() { return Box(transform, m_Center, m_Size); }
    }

    public sealed class CapsuleCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;
        [SerializeField] float m_Height = 2f;
        [SerializeField] int m_Direction = 1;
        CapsuleCollider() { }
        public Vector3 center { get { return m_Center; } set { m_Center = value; m_ShapeDirty = true; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; m_ShapeDirty = true; } }
        public float height { get { return m_Height; } set { m_Height = value; m_ShapeDirty = true; } }

        internal override Shape BuildShape()
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            float along = Math.Abs(s[m_Direction]);
            float across = Math.Max(Math.Abs(s[(m_Direction + 1) % 3]), Math.Abs(s[(m_Direction + 2) % 3]));
            float r = m_Radius * across;
            float half = Math.Max(0f, m_Height * along * 0.5f - r);
            Vector3 axis = Vector3.zero;
            axis[m_Direction] = 1f;
            axis = t.rotation * axis;
            Vector3 c = t.TransformPoint(m_Center);
            var cap = new CapsuleShape { a = c - axis * half, b = c + axis * half, r = r };
            cap.Finish();
            return cap;
        }
    }

    // Placeholder meshes have no triangles: a mesh collider is the box of its mesh's bounds
    // (the MeshFilter's mesh, as Unity picks when the collider is added).
    public sealed class MeshCollider : Collider
    {
        MeshCollider() { }
        internal override Shape BuildShape()
        {
            MeshFilter mf = GetComponent<MeshFilter>();
            Mesh m = mf != null ? mf.sharedMesh : null;
            return m == null ? null : Box(transform, m.bounds.center, m.bounds.size);
        }
    }

    public static class Physics
    {
        internal static readonly List<Collider> s_Colliders = new List<Collider>();
        static readonly HashSet<long> s_Touching = new HashSet<long>();
        static readonly Dictionary<long, Collider[]> s_Pairs = new Dictionary<long, Collider[]>();
        const float Contact = 1e-4f;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            Vector3 d = direction.normalized;
            if (d == Vector3.zero) return false;
            bool found = false;
            foreach (Collider c in Candidates(layerMask))
            {
                Shape s = c.WorldShape();
                if (s == null || !s.RayAabb(origin, d, maxDistance)) continue;
                float t;
                Vector3 point;
                if (!s.Ray(origin, d, maxDistance, out t, out point)) continue;
                if (!found || t < hitInfo.distance)
                {
                    hitInfo = new RaycastHit { collider = c, distance = t, point = point };
                    found = true;
                }
            }
            return found;
        }

        public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            // Colliders the capsule overlaps at the start are not reported, as in Unity.
            foreach (RaycastHit h in Sweep(point1, point2, radius, direction, maxDistance, layerMask))
                if (h.distance > 0f && (!found || h.distance < hitInfo.distance)) { hitInfo = h; found = true; }
            return found;
        }

        // Colliders overlapping at the start come back with distance 0 and point zero, as in Unity.
        public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance, int layerMask)
        {
            return Sweep(point1, point2, radius, direction, maxDistance, layerMask).ToArray();
        }

        static List<RaycastHit> Sweep(Vector3 p1, Vector3 p2, float radius, Vector3 direction, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            Vector3 d = direction.normalized;
            if (d == Vector3.zero) return hits;
            // An infinite maxDistance becomes a sweep of 1e6 units here, so colliders farther away
            // are never found. Unity takes infinity as no limit.
            float reach = float.IsInfinity(maxDistance) ? 1e6f : maxDistance;
            Vector3 lo = Vector3.Min(Vector3.Min(p1, p2), Vector3.Min(p1 + d * reach, p2 + d * reach)) - Vector3.one * radius;
            Vector3 hi = Vector3.Max(Vector3.Max(p1, p2), Vector3.Max(p1 + d * reach, p2 + d * reach)) + Vector3.one * radius;
            foreach (Collider c in Candidates(layerMask))
            {
                Shape s = c.WorldShape();
                if (s == null || !s.AabbOverlaps(lo, hi)) continue;
                Vector3 onShape;
                if (s.SegmentDistance(p1, p2, out onShape) - radius <= 0f)
                {
                    hits.Add(new RaycastHit { collider = c, distance = 0f, point = Vector3.zero });
                    continue;
                }
                float t;
                if (FirstContact(s, p1, p2, radius, d, reach, out t, out onShape))
                    hits.Add(new RaycastHit { collider = c, distance = t, point = onShape });
            }
            return hits;
        }

        // The gap between the moving capsule and a convex shape is convex in the distance moved: step by the
        // gap while that converges fast, otherwise find the gap's minimum and the first point it reaches zero.
        static bool FirstContact(Shape s, Vector3 p1, Vector3 p2, float radius, Vector3 d, float reach, out float t, out Vector3 onShape)
        {
            t = 0f;
            float gap = 0f;
            for (int i = 0; i < 12; i++)
            {
                gap = s.SegmentDistance(p1 + d * t, p2 + d * t, out onShape) - radius;
                if (gap < Contact) return true;
                t += gap;
                if (t > reach) return false;
            }
            float lo = t, hi = reach;
            Vector3 ignored;
            Func<float, float> gapAt = x => s.SegmentDistance(p1 + d * x, p2 + d * x, out ignored);
            float m = Shape.ArgMin(gapAt, ref lo, ref hi, Contact);
            float low = t, high = m;
            if (s.SegmentDistance(p1 + d * high, p2 + d * high, out onShape) - radius > Contact) return false;
            for (int i = 0; i < 30 && high - low > Contact * 0.1f; i++)
            {
                float mid = (low + high) * 0.5f;
                if (s.SegmentDistance(p1 + d * mid, p2 + d * mid, out onShape) - radius > 0f) low = mid; else high = mid;
            }
            t = high;
            s.SegmentDistance(p1 + d * t, p2 + d * t, out onShape);
            return true;
        }

        static IEnumerable<Collider> Candidates(int layerMask)
        {
            for (int i = 0, n = s_Colliders.Count; i < n && i < s_Colliders.Count; i++)
            {
                Collider c = s_Colliders[i];
                if ((layerMask & (1 << c.m_GameObject.layer)) != 0 && c.Eligible) yield return c;
            }
        }

        // One fixed step of trigger detection: a trigger and another collider, one of the two on a Rigidbody,
        // that start or stop overlapping send OnTriggerEnter / OnTriggerExit to both objects (and to the
        // Rigidbody's object when it is another). A collider that is switched off leaves without an exit.
        internal static void SimulateTriggers()
        {
            var live = new List<Collider>();
            var shapes = new Dictionary<Collider, Shape>();
            var bodies = new Dictionary<Collider, Rigidbody>();
            foreach (Collider c in s_Colliders.ToArray())
            {
                if (!c.Eligible) continue;
                Shape s = c.WorldShape();
                if (s == null) continue;
                live.Add(c);
                shapes[c] = s;
                bodies[c] = c.attachedRigidbody;
            }

            var now = new HashSet<long>();
            var entered = new List<Collider[]>();
            // Layers take no part in which pairs are tested here. In Unity, the layer collision
            // matrix can keep two layers from sending trigger events.
            foreach (Collider a in live)
            {
                if (bodies[a] == null) continue;
                foreach (Collider b in live)
                {
                    if (a == b || !(a.isTrigger || b.isTrigger)) continue;
                    Rigidbody rb = bodies[b];
                    if (rb == bodies[a]) continue;
                    if (rb != null && b.GetInstanceID() < a.GetInstanceID()) continue;   // the pair is seen from b
                    if (!shapes[a].AabbOverlaps(shapes[b].min, shapes[b].max) || !shapes[a].Overlaps(shapes[b])) continue;
                    long key = Key(a, b);
                    now.Add(key);
                    if (!s_Touching.Contains(key)) { s_Pairs[key] = new[] { a, b }; entered.Add(s_Pairs[key]); }
                }
            }

            var exited = new List<Collider[]>();
            foreach (long key in s_Touching)
            {
                if (now.Contains(key)) continue;
                Collider[] pair = s_Pairs[key];
                s_Pairs.Remove(key);
                if (pair[0].Eligible && pair[1].Eligible) exited.Add(pair);
            }
            s_Touching.Clear();
            s_Touching.UnionWith(now);

            // Only enter and exit are sent here: pairs that keep overlapping get no OnTriggerStay.
            // Unity sends OnTriggerStay each fixed step while they touch.
            foreach (Collider[] p in entered) SendPair(p[0], p[1], true);
            foreach (Collider[] p in exited) SendPair(p[0], p[1], false);
        }

        static long Key(Collider a, Collider b)
        {
            int x = Math.Min(a.GetInstanceID(), b.GetInstanceID()), y = Math.Max(a.GetInstanceID(), b.GetInstanceID());
            return ((long)x << 32) | (uint)y;
        }

        static void SendPair(Collider a, Collider b, bool enter)
        {
            Send(a, b, enter);
            Send(b, a, enter);
        }

        // Trigger messages reach every script of the object, enabled or not, as in Unity.
        static void Send(Collider self, Collider other, bool enter)
        {
            var targets = new List<GameObject> { self.m_GameObject };
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && rb.m_GameObject != self.m_GameObject) targets.Add(rb.m_GameObject);
            foreach (GameObject go in targets)
                foreach (Component c in go.m_Components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if (mb == null || mb.m_Destroyed || !go.activeInHierarchy) continue;
                    mb.Send(enter ? mb.m_Messages.OnTriggerEnter : mb.m_Messages.OnTriggerExit, other);
                }
        }
    }
}
