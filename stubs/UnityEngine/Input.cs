// Stand-in for part of the Unity engine: Input (touches, the mouse Unity simulates from the first touch,
// named buttons, anyKey). The host feeds it through Engine.Touch; each frame takes one queued change per
// finger, so a whole gesture can be queued at once. A phone has no keys: no named button is ever down.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly List<Touch> s_Touches = new List<Touch>();
        static readonly Dictionary<int, Queue<Touch>> s_Queued = new Dictionary<int, Queue<Touch>>();
        static bool s_MouseDown, s_MouseHeld, s_MouseUp;
        static Vector3 s_MousePosition;

        internal static void Queue(int fingerId, TouchPhase phase, Vector2 position)
        {
            Queue<Touch> q;
            if (!s_Queued.TryGetValue(fingerId, out q)) s_Queued[fingerId] = q = new Queue<Touch>();
            q.Enqueue(new Touch { fingerId = fingerId, phase = phase, position = position });
        }

        // Start of a frame: ended touches leave, untouched ones become Stationary, one queued change per finger applies.
        internal static void Latch()
        {
            s_Touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < s_Touches.Count; i++)
            {
                Touch t = s_Touches[i];
                t.phase = TouchPhase.Stationary;
                s_Touches[i] = t;
            }
            foreach (KeyValuePair<int, Queue<Touch>> kv in s_Queued)
            {
                if (kv.Value.Count == 0) continue;
                Touch next = kv.Value.Dequeue();
                int i = s_Touches.FindIndex(t => t.fingerId == kv.Key);
                if (i < 0) { next.phase = TouchPhase.Began; s_Touches.Add(next); }
                else s_Touches[i] = next;
            }

            bool wasHeld = s_MouseHeld;
            s_MouseHeld = s_Touches.Count > 0 && s_Touches[0].phase != TouchPhase.Ended && s_Touches[0].phase != TouchPhase.Canceled;
            s_MouseDown = s_MouseHeld && !wasHeld;
            s_MouseUp = !s_MouseHeld && wasHeld;
            if (s_Touches.Count > 0) s_MousePosition = s_Touches[0].position;
        }

        public static int touchCount { get { return s_Touches.Count; } }
        public static Touch[] touches { get { return s_Touches.ToArray(); } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }

        public static bool GetMouseButton(int button) { return button == 0 && s_MouseHeld; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_MouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_MouseUp; }
        public static Vector3 mousePosition { get { return s_MousePosition; } }

        public static bool GetButtonDown(string buttonName) { return false; }
        public static bool anyKey { get { return s_MouseHeld; } }
    }
}
