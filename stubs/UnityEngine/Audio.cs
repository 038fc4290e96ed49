// Stand-in for part of the Unity engine: AudioSource and AudioClip. Nothing is heard: a source is
// "playing" from Play until its clip's length has passed in real time (divided by pitch), unless it loops.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip() { }
        public float length { get; private set; }

        // Host-side placeholder clips: length = lengthSamples / frequency seconds.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        internal static readonly List<AudioSource> s_All = new List<AudioSource>();
        [SerializeField] AudioClip m_Clip;
        [SerializeField] bool m_Loop, m_Mute;
        [SerializeField] float m_Volume = 1f, m_Pitch = 1f;
        [SerializeField] bool m_PlayOnAwake = true;
        bool m_Playing, m_Paused;
        float m_Delay, m_Position;

        AudioSource() { s_All.Add(this); }

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        /// <summary>
        /// In this stub, loop, pitch and playOnAwake can only be set, while Unity's AudioSource
        /// also lets each of them be read.
        /// </summary>
        public bool loop { set { m_Loop = value; } }
        public bool mute { get { return m_Mute; } set { m_Mute = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { set { m_Pitch = value; } }
        public bool playOnAwake { set { m_PlayOnAwake = value; } }
        public bool isPlaying { get { return m_Playing && !m_Paused; } }

        public void Play() { PlayDelayed(0f); }
        public void PlayDelayed(float delay)
        {
            if (m_Clip == null || !m_Running) return;
            m_Playing = true;
            m_Paused = false;
            m_Delay = delay;
            m_Position = 0f;
        }
        public void Stop() { m_Playing = false; m_Paused = false; }
        public void Pause() { m_Paused = true; }
        public void UnPause() { m_Paused = false; }

        internal override void OnEnableInternal() { if (m_PlayOnAwake) Play(); }
        internal override void OnDisableInternal() { Stop(); }

        internal static void UpdateAll(float realDelta)
        {
            foreach (AudioSource s in s_All)
            {
                if (!s.m_Playing || s.m_Paused || s.m_Destroyed) continue;
                float dt = realDelta;
                if (s.m_Delay > 0f) { float d = Math.Min(s.m_Delay, dt); s.m_Delay -= d; dt -= d; }
                s.m_Position += dt * Math.Abs(s.m_Pitch);
                if (s.m_Clip == null) { s.m_Playing = false; continue; }
                if (s.m_Position < s.m_Clip.length) continue;
                if (s.m_Loop && s.m_Clip.length > 0f) s.m_Position %= s.m_Clip.length;
                else s.m_Playing = false;
            }
        }
    }
}
