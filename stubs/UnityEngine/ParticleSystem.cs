// Stand-in for part of the Unity engine: ParticleSystem with the Unity 5.x/2017-era API the game uses
// (loop, emission.enabled/rate, SetBursts with Burst min/max counts, velocity and force over lifetime,
// MinMaxCurve constants). No particles: the system only keeps its settings; Play and Pause change nothing seen.
namespace UnityEngine
{
    /// <summary>
    /// Only two of Unity's curve modes are declared here, with Unity's values; Curve and TwoCurves
    /// do not exist in this stub.
    /// </summary>
    public enum ParticleSystemCurveMode { Constant = 0, TwoConstants = 3 }

    public sealed class ParticleSystem : Component
    {
        [SerializeField] bool m_Loop = true;
        [SerializeField] bool m_EmissionEnabled = true;
        [SerializeField] MinMaxCurve m_Rate = new MinMaxCurve(10f);
        [SerializeField] Burst[] m_Bursts = new Burst[0];
        [SerializeField] MinMaxCurve m_VelocityX, m_VelocityZ, m_ForceX, m_ForceY, m_ForceZ;

        ParticleSystem() { }

        public bool loop { set { m_Loop = value; } }
        /// <summary>
        /// Play and Pause are empty in this stub, so nothing is emitted or simulated, unlike Unity,
        /// where Play starts the system and Pause freezes it.
        /// </summary>
        public void Play() { }
        public void Pause() { }

        public EmissionModule emission { get { return new EmissionModule(this); } }
        public VelocityOverLifetimeModule velocityOverLifetime { get { return new VelocityOverLifetimeModule(this); } }
        public ForceOverLifetimeModule forceOverLifetime { get { return new ForceOverLifetimeModule(this); } }

        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode { get; set; }
            public float constant { set { constantMax = value; } }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public MinMaxCurve(float constant) : this() { mode = ParticleSystemCurveMode.Constant; constantMax = constant; }
        }

        public struct Burst
        {
            public float time { get; set; }
            public short minCount { get; set; }
            public short maxCount { get; set; }
            public Burst(float time, short count) : this() { this.time = time; minCount = maxCount = count; }
        }

        // Modules are views onto their system, as in Unity: setting a property changes the system.
        public struct EmissionModule
        {
            readonly ParticleSystem m_System;
            internal EmissionModule(ParticleSystem system) { m_System = system; }
            public bool enabled { get { return m_System.m_EmissionEnabled; } set { m_System.m_EmissionEnabled = value; } }
            public MinMaxCurve rate { set { m_System.m_Rate = value; } }
            public void SetBursts(Burst[] bursts) { m_System.m_Bursts = (Burst[])bursts.Clone(); }
        }

        public struct VelocityOverLifetimeModule
        {
            readonly ParticleSystem m_System;
            internal VelocityOverLifetimeModule(ParticleSystem system) { m_System = system; }
            public MinMaxCurve x { set { m_System.m_VelocityX = value; } }
            public MinMaxCurve z { set { m_System.m_VelocityZ = value; } }
        }

        public struct ForceOverLifetimeModule
        {
            readonly ParticleSystem m_System;
            internal ForceOverLifetimeModule(ParticleSystem system) { m_System = system; }
            public MinMaxCurve x { set { m_System.m_ForceX = value; } }
            public MinMaxCurve y { set { m_System.m_ForceY = value; } }
            public MinMaxCurve z { set { m_System.m_ForceZ = value; } }
        }
    }
}
