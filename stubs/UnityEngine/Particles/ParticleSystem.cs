// Stand-in for the Unity engine: a particle system holds its settings, whether it plays and how
// many particles it has; it simulates and draws nothing. The modules are structs that write
// through to their system, as in Unity (`var main = ps.main; main.loop = false;` changes ps).
using System;

namespace UnityEngine
{
    // Unity adds the renderer with the system.
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            private float m_ConstantMin;
            private float m_ConstantMax;
            private float m_CurveMultiplier;
            private AnimationCurve m_Curve;

            public MinMaxCurve(float constant)
            {
                m_ConstantMin = 0f;
                m_ConstantMax = constant;
                m_CurveMultiplier = 0f;
                m_Curve = null;
            }

            /// <summary>A random value between two constants.</summary>
            public MinMaxCurve(float min, float max)
            {
                m_ConstantMin = min;
                m_ConstantMax = max;
                m_CurveMultiplier = 0f;
                m_Curve = null;
            }

            public MinMaxCurve(float multiplier, AnimationCurve curve)
            {
                m_ConstantMin = 0f;
                m_ConstantMax = 0f;
                m_CurveMultiplier = multiplier;
                m_Curve = curve;
            }

            /// <summary>Shares its value with constantMax, as in Unity.</summary>
            public float constant
            {
                get { return m_ConstantMax; }
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        public struct MinMaxGradient
        {
            private Color m_ColorMin;
            private Color m_ColorMax;
            private Gradient m_Gradient;

            public MinMaxGradient(Color color)
            {
                m_ColorMin = new Color(0f, 0f, 0f, 0f);
                m_ColorMax = color;
                m_Gradient = null;
            }

            /// <summary>A random colour between two colours.</summary>
            public MinMaxGradient(Color min, Color max)
            {
                m_ColorMin = min;
                m_ColorMax = max;
                m_Gradient = null;
            }

            public MinMaxGradient(Gradient gradient)
            {
                m_ColorMin = new Color(0f, 0f, 0f, 0f);
                m_ColorMax = new Color(0f, 0f, 0f, 0f);
                m_Gradient = gradient;
            }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }

            public static implicit operator MinMaxGradient(Gradient gradient)
            {
                return new MinMaxGradient(gradient);
            }
        }

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool loop
            {
                get { return system.m_Loop; }
                set { system.m_Loop = value; }
            }

            public bool playOnAwake
            {
                get { return system.m_PlayOnAwake; }
                set { system.m_PlayOnAwake = value; }
            }

            public int maxParticles
            {
                get { return system.m_MaxParticles; }
                set { system.m_MaxParticles = value; }
            }

            public ParticleSystemSimulationSpace simulationSpace
            {
                get { return system.m_SimulationSpace; }
                set { system.m_SimulationSpace = value; }
            }

            public float simulationSpeed
            {
                get { return system.m_SimulationSpeed; }
                set { system.m_SimulationSpeed = value; }
            }

            public MinMaxGradient startColor
            {
                get { return system.m_StartColor; }
                set { system.m_StartColor = value; }
            }

            public MinMaxCurve startDelay
            {
                get { return system.m_StartDelay; }
            }

            public MinMaxCurve startLifetime
            {
                get { return system.m_StartLifetime; }
                set { system.m_StartLifetime = value; }
            }

            public MinMaxCurve startSize
            {
                get { return system.m_StartSize; }
                set { system.m_StartSize = value; }
            }

            public MinMaxCurve startSpeed
            {
                get { return system.m_StartSpeed; }
                set { system.m_StartSpeed = value; }
            }

            public MinMaxCurve gravityModifier
            {
                get { return system.m_GravityModifier; }
                set { system.m_GravityModifier = value; }
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            /// <summary>Particles a second while playing.</summary>
            public MinMaxCurve rateOverTime
            {
                get { return system.m_RateOverTime; }
                set { system.m_RateOverTime = value; }
            }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem system;

            internal ShapeModule(ParticleSystem system)
            {
                this.system = system;
            }

            public ParticleSystemShapeType shapeType
            {
                get { return system.m_ShapeType; }
                set { system.m_ShapeType = value; }
            }

            public float radius
            {
                get { return system.m_ShapeRadius; }
                set { system.m_ShapeRadius = value; }
            }

            /// <summary>Euler angles, in degrees.</summary>
            public Vector3 rotation
            {
                get { return system.m_ShapeRotation; }
                set { system.m_ShapeRotation = value; }
            }
        }

        public struct ColorOverLifetimeModule
        {
            private readonly ParticleSystem system;

            internal ColorOverLifetimeModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled
            {
                get { return system.m_ColorOverLifetimeEnabled; }
                set { system.m_ColorOverLifetimeEnabled = value; }
            }

            public MinMaxGradient color
            {
                get { return system.m_ColorOverLifetime; }
                set { system.m_ColorOverLifetime = value; }
            }
        }

        public struct SizeOverLifetimeModule
        {
            private readonly ParticleSystem system;

            internal SizeOverLifetimeModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled
            {
                get { return system.m_SizeOverLifetimeEnabled; }
                set { system.m_SizeOverLifetimeEnabled = value; }
            }

            public MinMaxCurve size
            {
                get { return system.m_SizeOverLifetime; }
                set { system.m_SizeOverLifetime = value; }
            }
        }

        public struct VelocityOverLifetimeModule
        {
            private readonly ParticleSystem system;

            internal VelocityOverLifetimeModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled
            {
                get { return system.m_VelocityOverLifetimeEnabled; }
                set { system.m_VelocityOverLifetimeEnabled = value; }
            }

            public ParticleSystemSimulationSpace space
            {
                get { return system.m_VelocitySpace; }
                set { system.m_VelocitySpace = value; }
            }

            public MinMaxCurve x
            {
                get { return system.m_VelocityX; }
                set { system.m_VelocityX = value; }
            }

            public MinMaxCurve y
            {
                get { return system.m_VelocityY; }
                set { system.m_VelocityY = value; }
            }

            public MinMaxCurve z
            {
                get { return system.m_VelocityZ; }
                set { system.m_VelocityZ = value; }
            }
        }

        // The settings the modules write through to, with Unity's defaults.
        [SerializeField] private bool m_Loop = true;
        /// <summary>
        /// playOnAwake is only stored here: m_Playing starts true whatever this holds, unlike
        /// Unity, where a system with playOnAwake turned off does not play until Play is called.
        /// </summary>
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private int m_MaxParticles = 1000;
        [SerializeField] private ParticleSystemSimulationSpace m_SimulationSpace = ParticleSystemSimulationSpace.Local;
        [SerializeField] private float m_SimulationSpeed = 1f;
        [SerializeField] private MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
        [SerializeField] private MinMaxCurve m_StartDelay = 0f;
        [SerializeField] private MinMaxCurve m_StartLifetime = 5f;
        [SerializeField] private MinMaxCurve m_StartSize = 1f;
        [SerializeField] private MinMaxCurve m_StartSpeed = 5f;
        [SerializeField] private MinMaxCurve m_GravityModifier = 0f;
        [SerializeField] private MinMaxCurve m_RateOverTime = 10f;
        [SerializeField] private ParticleSystemShapeType m_ShapeType = ParticleSystemShapeType.Cone;
        [SerializeField] private float m_ShapeRadius = 1f;
        [SerializeField] private Vector3 m_ShapeRotation = new Vector3(0f, 0f, 0f);
        [SerializeField] private bool m_ColorOverLifetimeEnabled;
        [SerializeField] private MinMaxGradient m_ColorOverLifetime = new MinMaxGradient(Color.white);
        [SerializeField] private bool m_SizeOverLifetimeEnabled;
        [SerializeField] private MinMaxCurve m_SizeOverLifetime = 1f;
        [SerializeField] private bool m_VelocityOverLifetimeEnabled;
        [SerializeField] private ParticleSystemSimulationSpace m_VelocitySpace = ParticleSystemSimulationSpace.Local;
        [SerializeField] private MinMaxCurve m_VelocityX = 0f;
        [SerializeField] private MinMaxCurve m_VelocityY = 0f;
        [SerializeField] private MinMaxCurve m_VelocityZ = 0f;

        // A new system plays at once, as Unity's playOnAwake default has it.
        private bool m_Playing = true;
        /// <summary>
        /// Changes only through Emit and through Stop with StopEmittingAndClear; nothing is emitted
        /// over time and no particle dies, unlike Unity, where a playing system emits at
        /// rateOverTime and its particles expire after their startLifetime.
        /// </summary>
        private int m_ParticleCount;

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public ShapeModule shape
        {
            get { return new ShapeModule(this); }
        }

        public ColorOverLifetimeModule colorOverLifetime
        {
            get { return new ColorOverLifetimeModule(this); }
        }

        public SizeOverLifetimeModule sizeOverLifetime
        {
            get { return new SizeOverLifetimeModule(this); }
        }

        public VelocityOverLifetimeModule velocityOverLifetime
        {
            get { return new VelocityOverLifetimeModule(this); }
        }

        public bool isPlaying
        {
            get { return m_Playing; }
        }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.m_Playing = true;
            }
        }

        /// <summary>Stops the system where it is, keeping its particles.</summary>
        public void Pause(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.m_Playing = false;
            }
        }

        public void Stop(bool withChildren = true,
            ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.m_Playing = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear)
                {
                    system.m_ParticleCount = 0;
                }
            }
        }

        /// <summary>Adds particles at once, up to maxParticles.</summary>
        public void Emit(int count)
        {
            m_ParticleCount = Math.Min(m_MaxParticles, m_ParticleCount + count);
        }

        // With children: this system and every one below it, as in Unity.
        private ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }
    }
}
