// Stand-in for UnityEngine.ParticleSystem and its modules (the Unity engine is not part of this project).
// Nothing is simulated or drawn: a system holds its settings (Unity's defaults for a new system) and
// whether it plays. It plays when it wakes (play on awake), stops when its object goes inactive, and a
// system that does not loop stops by itself once its duration has passed. It never holds particles.
namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear,
        StopEmitting
    }

    public sealed class ParticleSystem : Component
    {
        bool m_PlayOnAwake = true;
        bool m_Loop = true;
        float m_Duration = 5f;
        int m_MaxParticles = 1000;
        MinMaxCurve m_StartSpeed = 5f;
        MinMaxCurve m_StartSizeX = 1f;
        MinMaxCurve m_StartSizeY = 1f;
        MinMaxCurve m_StartSizeZ = 1f;
        MinMaxCurve m_RateOverTime = 10f;

        bool m_Playing;
        bool m_Paused;
        float m_PlayedTime;
        float m_ResumedAt;

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        public bool isPlaying
        {
            get
            {
                if (m_Playing && !m_Loop && m_PlayedTime + (Time.time - m_ResumedAt) >= m_Duration) m_Playing = false;
                return m_Playing;
            }
        }

        public bool isPaused { get { return m_Paused; } }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (var system in Systems(withChildren))
            {
                if (system.m_Playing) continue;
                if (!system.m_Paused) system.m_PlayedTime = 0f;
                system.m_Playing = true;
                system.m_Paused = false;
                system.m_ResumedAt = Time.time;
            }
        }

        public void Pause() { Pause(true); }

        public void Pause(bool withChildren)
        {
            foreach (var system in Systems(withChildren))
            {
                if (!system.isPlaying) continue;
                system.m_PlayedTime += Time.time - system.m_ResumedAt;
                system.m_Playing = false;
                system.m_Paused = true;
            }
        }

        // With no particles alive, a system that stops emitting has stopped.
        public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (var system in Systems(withChildren))
            {
                system.m_Playing = false;
                system.m_Paused = false;
            }
        }

        // There are no particles to clear.
        public void Clear() { }

        public int GetParticles(Particle[] particles) { return 0; }
        public void SetParticles(Particle[] particles, int size) { }

        ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? m_GameObject.GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        internal override void EngineActivate()
        {
            if (m_PlayOnAwake) Play(false);
        }

        internal override void EngineDeactivate() { Stop(false); }

        // The modules, as in Unity, are views onto their system: setting a property changes the system.
        public struct MainModule
        {
            readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system) { m_System = system; }

            public MinMaxCurve startSpeed { get { return m_System.m_StartSpeed; } set { m_System.m_StartSpeed = value; } }
            public MinMaxCurve startSizeX { get { return m_System.m_StartSizeX; } set { m_System.m_StartSizeX = value; } }
            public MinMaxCurve startSizeY { get { return m_System.m_StartSizeY; } set { m_System.m_StartSizeY = value; } }
            public MinMaxCurve startSizeZ { get { return m_System.m_StartSizeZ; } set { m_System.m_StartSizeZ = value; } }
            public int maxParticles { get { return m_System.m_MaxParticles; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_System;

            internal EmissionModule(ParticleSystem system) { m_System = system; }

            public MinMaxCurve rateOverTime { get { return m_System.m_RateOverTime; } set { m_System.m_RateOverTime = value; } }
        }

        // A constant or a random value between two constants; constant is the upper one, as in Unity.
        public struct MinMaxCurve
        {
            float m_ConstantMin;
            float m_ConstantMax;

            public MinMaxCurve(float constant)
            {
                m_ConstantMin = 0f;
                m_ConstantMax = constant;
            }

            public float constant { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
            public float constantMin { get { return m_ConstantMin; } set { m_ConstantMin = value; } }
            public float constantMax { get { return m_ConstantMax; } set { m_ConstantMax = value; } }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public float startLifetime { get; set; }
            public float remainingLifetime { get; set; }
        }
    }
}
