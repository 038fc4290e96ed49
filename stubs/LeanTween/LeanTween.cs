// Stands in for the LeanTween tweening library: moves of a UI element (along x or y) or of a
// GameObject (along a spline) and delayed calls, advanced on the engine's frame loop by the scaled
// frame time.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType { linear }

public class LTSpline
{
    readonly Vector3[] pts;

    // Catmull-Rom through pts[1] .. pts[n-2]; the first and last points only shape the ends.
    public LTSpline(params Vector3[] pts)
    {
        this.pts = pts;
    }

    internal Vector3 Point(float ratio)
    {
        int segs = pts.Length - 3;
        // The ratio is split evenly across the segments, whatever their lengths. For example, with
        // 6 points there are 3 segments, and a ratio of 0.5 gives u = 1.5, which means halfway
        // between pts[2] and pts[3]. Speed therefore changes from one segment to the next in this
        // stub, whereas LeanTween's LTSpline by default moves at constant speed along the curve.
        float u = Mathf.Clamp01(ratio) * segs;
        int i = Math.Min((int)u, segs - 1);
        u -= i;
        Vector3 a = pts[i], b = pts[i + 1], c = pts[i + 2], d = pts[i + 3];
        return (b * 2f + (c - a) * u + (a * 2f - b * 5f + c * 4f - d) * (u * u) + (b * 3f - a - c * 3f + d) * (u * u * u)) * 0.5f;
    }
}

public class LTDescr
{
    internal GameObject target;      // null for a delayed call
    internal float time, passed;
    internal int repeat = 1;         // runs left; below 0 = for ever
    internal bool paused, orientToPath;
    internal Action<LTDescr, float> update;
    internal Action done;

    public LTDescr setOrientToPath(bool doesOrient) { orientToPath = doesOrient; return this; }
    public LTDescr setRepeat(int repeat) { this.repeat = repeat; return this; }
    public LTDescr setEase(LeanTweenType easeType) { return this; }   // linear, the only ease here
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static bool hooked;

    // A UI element's anchored position.
    public static LTDescr moveX(RectTransform rectTrans, float to, float time)
    {
        float from = rectTrans.anchoredPosition.x;
        return Add(rectTrans.gameObject, time, (d, r) =>
            rectTrans.anchoredPosition = new Vector2(from + (to - from) * r, rectTrans.anchoredPosition.y));
    }

    public static LTDescr moveY(RectTransform rectTrans, float to, float time)
    {
        float from = rectTrans.anchoredPosition.y;
        return Add(rectTrans.gameObject, time, (d, r) =>
            rectTrans.anchoredPosition = new Vector2(rectTrans.anchoredPosition.x, from + (to - from) * r));
    }

    public static LTDescr moveLocal(GameObject gameObject, LTSpline to, float time)
    {
        return Add(gameObject, time, (d, r) =>
        {
            Transform t = d.target.transform;
            Vector3 p = to.Point(r);
            if (d.orientToPath)
            {
                Vector3 ahead = to.Point(Math.Min(r + 0.001f, 1f)) - p;
                if (ahead.sqrMagnitude > 0f) t.localRotation = Quaternion.LookRotation(ahead);
            }
            t.localPosition = p;
        });
    }

    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        LTDescr d = Add(null, delayTime, null);
        d.done = callback;
        return d;
    }

    public static void pauseAll()
    {
        foreach (LTDescr d in tweens) d.paused = true;
    }

    public static void resumeAll()
    {
        foreach (LTDescr d in tweens) d.paused = false;
    }

    static LTDescr Add(GameObject target, float time, Action<LTDescr, float> update)
    {
        if (!hooked)
        {
            hooked = true;
            Engine.FrameStarted += Step;
        }
        LTDescr d = new LTDescr { target = target, time = time, update = update };
        tweens.Add(d);
        return d;
    }

    static void Step()
    {
        float dt = Time.deltaTime;
        foreach (LTDescr d in tweens.ToArray())
        {
            if (d.paused) continue;
            if (d.update != null && d.target == null) { tweens.Remove(d); continue; }
            d.passed += dt;
            bool end = d.passed >= d.time;
            if (end && d.repeat != 1)
            {
                if (d.repeat > 0) d.repeat--;
                d.passed = d.time > 0f ? d.passed % d.time : 0f;
                end = false;
            }
            if (end) tweens.Remove(d);
            try
            {
                if (d.update != null) d.update(d, end || d.time <= 0f ? 1f : d.passed / d.time);
                if (end && d.done != null) d.done();
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }
    }
}
