// Stand-in for part of the Unity engine: the collider shapes behind the Physics queries and trigger
// tests (oriented boxes and capsules in world space, their distances and overlaps).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // A collider's world shape for the queries.
    internal abstract class Shape
    {
        public Vector3 min, max;
        public abstract void Finish();
        public abstract float PointDistance(Vector3 p, out Vector3 closest);

        // Golden-section search for the minimum of a convex function on [lo, hi].
        internal static float ArgMin(Func<float, float> f, ref float lo, ref float hi, float tolerance)
        {
            const float g = 0.618034f;
            float x1 = hi - g * (hi - lo), x2 = lo + g * (hi - lo), f1 = f(x1), f2 = f(x2);
            for (int i = 0; i < 60 && hi - lo > tolerance; i++)
            {
                if (f1 <= f2) { hi = x2; x2 = x1; f2 = f1; x1 = hi - g * (hi - lo); f1 = f(x1); }
                else { lo = x1; x1 = x2; f1 = f2; x2 = lo + g * (hi - lo); f2 = f(x2); }
            }
            return (lo + hi) * 0.5f;
        }

        // The least distance from a segment to the shape, and the shape's point nearest it.
        public abstract float SegmentDistance(Vector3 s0, Vector3 s1, out Vector3 closest);

        // Sphere tracing: march by the distance to the shape. A ray starting inside does not hit, as in Unity.
        public virtual bool Ray(Vector3 o, Vector3 d, float maxDistance, out float t, out Vector3 point)
        {
            t = 0f;
            point = Vector3.zero;
            Vector3 c;
            if (PointDistance(o, out c) <= 0f) return false;
            // Sphere tracing gives up after 256 steps, so a ray grazing a capsule can report no
            // hit. A hit point may also lie up to 1e-4 outside the surface, while Unity reports
            // the point on the collider's surface.
            for (int i = 0; i < 256 && t <= maxDistance; i++)
            {
                float dist = PointDistance(o + d * t, out c);
                if (dist < 1e-4f) { point = o + d * t; return true; }
                t += dist;
            }
            return false;
        }

        public bool AabbOverlaps(Vector3 lo, Vector3 hi)
        {
            return min.x <= hi.x && max.x >= lo.x && min.y <= hi.y && max.y >= lo.y && min.z <= hi.z && max.z >= lo.z;
        }

        public bool RayAabb(Vector3 o, Vector3 d, float maxDistance)
        {
            float t0 = 0f, t1 = maxDistance;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f) { if (o[i] < min[i] || o[i] > max[i]) return false; continue; }
                float a = (min[i] - o[i]) / d[i], b = (max[i] - o[i]) / d[i];
                if (a > b) { float tmp = a; a = b; b = tmp; }
                t0 = Math.Max(t0, a);
                t1 = Math.Min(t1, b);
                if (t0 > t1) return false;
            }
            return true;
        }

        public bool Overlaps(Shape other)
        {
            var cap = other as CapsuleShape;
            if (cap != null) { Vector3 c; return SegmentDistance(cap.a, cap.b, out c) <= cap.r; }
            var me = this as CapsuleShape;
            if (me != null) { Vector3 c; return other.SegmentDistance(me.a, me.b, out c) <= me.r; }
            return BoxShape.Sat((BoxShape)this, (BoxShape)other);
        }
    }

    internal sealed class BoxShape : Shape
    {
        public Vector3 c, h;
        public Vector3[] ax;

        public override void Finish()
        {
            Vector3 e = Vector3.zero;
            for (int i = 0; i < 3; i++)
                e += new Vector3(Math.Abs(ax[i].x), Math.Abs(ax[i].y), Math.Abs(ax[i].z)) * h[i];
            min = c - e;
            max = c + e;
        }

        public override float PointDistance(Vector3 p, out Vector3 closest)
        {
            Vector3 d = p - c;
            closest = c;
            for (int i = 0; i < 3; i++) closest += ax[i] * Mathf.Clamp(Vector3.Dot(d, ax[i]), -h[i], h[i]);
            return (p - closest).magnitude;
        }

        // Distance to a convex shape along a segment is convex in the segment parameter.
        public override float SegmentDistance(Vector3 s0, Vector3 s1, out Vector3 closest)
        {
            Vector3 a = Local(s0), b = Local(s1), ab = b - a;
            float lo = 0f, hi = 1f;
            float best = ab.sqrMagnitude < 1e-12f ? 0f : ArgMin(x => LocalDistance(a + ab * x), ref lo, ref hi, 1e-5f);
            float bestD = LocalDistance(a + ab * best), d0 = LocalDistance(a), d1 = LocalDistance(b);
            if (d0 < bestD) { best = 0f; bestD = d0; }
            if (d1 < bestD) { best = 1f; bestD = d1; }
            return PointDistance(s0 + (s1 - s0) * best, out closest);
        }

        Vector3 Local(Vector3 p) { Vector3 d = p - c; return new Vector3(Vector3.Dot(d, ax[0]), Vector3.Dot(d, ax[1]), Vector3.Dot(d, ax[2])); }

        float LocalDistance(Vector3 q)
        {
            float dx = Math.Max(Math.Abs(q.x) - h.x, 0f), dy = Math.Max(Math.Abs(q.y) - h.y, 0f), dz = Math.Max(Math.Abs(q.z) - h.z, 0f);
            return (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        // Slab test in the box's own frame.
        public override bool Ray(Vector3 o, Vector3 d, float maxDistance, out float t, out Vector3 point)
        {
            t = 0f;
            point = Vector3.zero;
            Vector3 c2;
            if (PointDistance(o, out c2) <= 0f) return false;
            float t0 = 0f, t1 = maxDistance;
            Vector3 rel = o - c;
            for (int i = 0; i < 3; i++)
            {
                float oo = Vector3.Dot(rel, ax[i]), dd = Vector3.Dot(d, ax[i]);
                if (Math.Abs(dd) < 1e-9f) { if (oo < -h[i] || oo > h[i]) return false; continue; }
                float a = (-h[i] - oo) / dd, b = (h[i] - oo) / dd;
                if (a > b) { float tmp = a; a = b; b = tmp; }
                t0 = Math.Max(t0, a);
                t1 = Math.Min(t1, b);
                if (t0 > t1) return false;
            }
            t = t0;
            point = o + d * t0;
            return true;
        }

        public static bool Sat(BoxShape a, BoxShape b)
        {
            var axes = new List<Vector3>(15);
            axes.AddRange(a.ax);
            axes.AddRange(b.ax);
            foreach (Vector3 u in a.ax)
                foreach (Vector3 v in b.ax)
                {
                    Vector3 x = Vector3.Cross(u, v);
                    if (x.sqrMagnitude > 1e-8f) axes.Add(x.normalized);
                }
            Vector3 d = b.c - a.c;
            foreach (Vector3 l in axes)
            {
                float ra = 0f, rb = 0f;
                for (int i = 0; i < 3; i++)
                {
                    ra += a.h[i] * Math.Abs(Vector3.Dot(a.ax[i], l));
                    rb += b.h[i] * Math.Abs(Vector3.Dot(b.ax[i], l));
                }
                if (Math.Abs(Vector3.Dot(d, l)) > ra + rb) return false;
            }
            return true;
        }
    }

    internal sealed class CapsuleShape : Shape
    {
        public Vector3 a, b;
        public float r;

        public override void Finish()
        {
            min = Vector3.Min(a, b) - Vector3.one * r;
            max = Vector3.Max(a, b) + Vector3.one * r;
        }

        static Vector3 OnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float len = ab.sqrMagnitude;
            return len < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len);
        }

        public override float PointDistance(Vector3 p, out Vector3 closest)
        {
            Vector3 q = OnSegment(a, b, p);
            Vector3 d = p - q;
            float m = d.magnitude;
            closest = m > 1e-9f ? q + d / m * Math.Min(r, m) : q;
            return Math.Max(0f, m - r);
        }

        // Closest points of two segments, then the capsule's surface point toward the other segment.
        public override float SegmentDistance(Vector3 s0, Vector3 s1, out Vector3 closest)
        {
            Vector3 d1 = b - a, d2 = s1 - s0, r0 = a - s0;
            float aa = Vector3.Dot(d1, d1), ee = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r0);
            float s, t;
            if (aa < 1e-12f && ee < 1e-12f) { s = t = 0f; }
            else if (aa < 1e-12f) { s = 0f; t = Mathf.Clamp01(f / ee); }
            else
            {
                float c = Vector3.Dot(d1, r0);
                if (ee < 1e-12f) { t = 0f; s = Mathf.Clamp01(-c / aa); }
                else
                {
                    float bb = Vector3.Dot(d1, d2), denom = aa * ee - bb * bb;
                    s = denom > 1e-12f ? Mathf.Clamp01((bb * f - c * ee) / denom) : 0f;
                    t = (bb * s + f) / ee;
                    if (t < 0f) { t = 0f; s = Mathf.Clamp01(-c / aa); }
                    else if (t > 1f) { t = 1f; s = Mathf.Clamp01((bb - c) / aa); }
                }
            }
            Vector3 p = a + d1 * s, q = s0 + d2 * t, dir = q - p;
            float m = dir.magnitude;
            closest = m > 1e-9f ? p + dir / m * Math.Min(r, m) : p;
            return Math.Max(0f, m - r);
        }
    }
}
