// Stand-in for part of the Unity engine: Animator (parameters, speed, Play, triggers), the placeholder
// RuntimeAnimatorController the host makes as art, and StateMachineBehaviour. Nothing moves: a trigger or
// a Play of a state the controller names plays a clip of that length, and at its end the clip's
// animation event calls the named method on every script of the animator's object, as Unity does.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        internal sealed class Clip { public float length; public string animationEvent; }
        internal readonly Dictionary<int, Clip> m_Clips = new Dictionary<int, Clip>();

        public RuntimeAnimatorController(string name) { this.name = name; }

        // Host-side (stand-in only): a trigger or state name that plays a clip of that length, firing animationEvent (may be null) at its end.
        public RuntimeAnimatorController AddClip(string triggerOrState, float length, string animationEvent)
        {
            m_Clips[Animator.StringToHash(triggerOrState)] = new Clip { length = length, animationEvent = animationEvent };
            return this;
        }
    }

    public abstract class ScriptableObject : Object { }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
    }

    public sealed class Animator : Behaviour
    {
        internal static readonly List<Animator> s_All = new List<Animator>();
        [SerializeField] RuntimeAnimatorController m_Controller;
        readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        readonly Dictionary<int, int> m_Ints = new Dictionary<int, int>();
        readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        RuntimeAnimatorController.Clip m_Playing;
        float m_Remaining;

        Animator() { s_All.Add(this); }

        public float speed { get; set; } = 1f;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            set { m_Controller = value; Reset(); }
        }

        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return (int)~crc;
        }

        public void SetFloat(string name, float value) { m_Floats[StringToHash(name)] = value; }
        public void SetInteger(string name, int value) { m_Ints[StringToHash(name)] = value; }
        public int GetInteger(string name) { int v; return m_Ints.TryGetValue(StringToHash(name), out v) ? v : 0; }
        public void SetBool(string name, bool value) { m_Bools[StringToHash(name)] = value; }
        public bool GetBool(string name) { bool v; return m_Bools.TryGetValue(StringToHash(name), out v) && v; }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        // A trigger the controller maps to a clip is taken at once; any other stays set, as an unconsumed trigger does.
        public void SetTrigger(int id)
        {
            if (!TryPlay(id, 0f)) m_Bools[id] = true;
            else m_Bools.Remove(id);
        }

        public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            if (!TryPlay(stateNameHash, float.IsInfinity(normalizedTime) ? 0f : normalizedTime)) m_Playing = null;
        }

        bool TryPlay(int hash, float normalizedTime)
        {
            RuntimeAnimatorController.Clip clip;
            if (m_Controller == null || !m_Controller.m_Clips.TryGetValue(hash, out clip)) return false;
            m_Playing = clip;
            m_Remaining = clip.length * (1f - Mathf.Clamp01(normalizedTime));
            return true;
        }

        // Leaving the active world resets state and parameters (Unity's default, keepAnimatorControllerStateOnDisable off).
        internal override void OnDisableInternal() { Reset(); }

        void Reset()
        {
            m_Floats.Clear();
            m_Ints.Clear();
            m_Bools.Clear();
            m_Playing = null;
        }

        internal static void UpdateAll(float deltaTime)
        {
            foreach (Animator a in s_All.ToArray())
            {
                if (a.m_Playing == null || !a.m_Running || a.m_Destroyed) continue;
                a.m_Remaining -= deltaTime * a.speed;
                if (a.m_Remaining > 0f) continue;
                RuntimeAnimatorController.Clip done = a.m_Playing;
                a.m_Playing = null;
                if (done.animationEvent != null) a.FireEvent(done.animationEvent);
            }
        }

        void FireEvent(string method)
        {
            bool received = false;
            foreach (Component c in m_GameObject.m_Components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed) continue;
                MethodInfo m = Messages.Find(mb.GetType(), method);
                if (m == null) continue;
                received = true;
                mb.Send(m);
            }
            if (!received) Debug.LogError("AnimationEvent '" + method + "' on animator " + name + " has no receiver!");
        }
    }
}
