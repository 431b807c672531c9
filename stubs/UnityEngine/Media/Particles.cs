// Engine stand-in: ParticleSystem (keeps its settings and the particles given to it; simulates and draws nothing).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 rotation3D { get; set; }
            internal float remainingLifetime;
            internal float m_born;
        }

        public struct Burst
        {
            public short maxCount { get; set; }
        }

        public struct MainModule
        {
            readonly ParticleSystem m_system;
            internal MainModule(ParticleSystem system) { m_system = system; }
            public int maxParticles { get { return m_system.maxParticles; } set { m_system.maxParticles = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_system;
            internal EmissionModule(ParticleSystem system) { m_system = system; }
            public bool enabled { get { return m_system.enableEmission; } set { m_system.enableEmission = value; } }
            public int GetBursts(Burst[] bursts)
            {
                int n = Math.Min(bursts.Length, m_system.m_bursts.Length);
                Array.Copy(m_system.m_bursts, bursts, n);
                return n;
            }
        }

        readonly List<Particle> m_particles = new List<Particle>();
        internal Burst[] m_bursts = new Burst[0];
        bool m_playing;
        float m_playStart;

        public bool loop { get; set; } = true;
        public float duration { get; set; } = 5f;
        public float startLifetime { get; set; } = 5f;
        public int maxParticles { get; set; } = 1000;
        public bool enableEmission { get; set; } = true;
        public float time { get; set; }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        // A playing system that does not loop has finished once its duration has passed.
        public bool isPlaying { get { return m_playing && (loop || Time.time - m_playStart < duration); } }

        /// <summary>
        /// A particle dies once remainingLifetime has passed since it was born; the field is never
        /// counted down here, whereas Unity lowers it as the particle ages.
        /// </summary>
        void DropDead()
        {
            float now = Time.time;
            m_particles.RemoveAll(p => now - p.m_born >= p.remainingLifetime);
        }

        public int particleCount { get { DropDead(); return m_particles.Count; } }

        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren)
        {
            if (isPlaying || particleCount > 0) return true;
            if (withChildren)
                foreach (ParticleSystem child in Children()) if (child.isPlaying || child.particleCount > 0) return true;
            return false;
        }

        IEnumerable<ParticleSystem> Children()
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
                if (ps != this) yield return ps;
        }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            if (!m_playing) { m_playing = true; m_playStart = Time.time - time; }
            if (withChildren) foreach (ParticleSystem c in Children()) c.Play(false);
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            m_playing = false;
            time = 0f;
            if (withChildren) foreach (ParticleSystem c in Children()) c.Stop(false);
        }
        public void Clear() { Clear(true); }
        public void Clear(bool withChildren)
        {
            m_particles.Clear();
            if (withChildren) foreach (ParticleSystem c in Children()) c.Clear(false);
        }

        // Simulation only advances the clock; restart starts it from zero.
        public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }
        public void Simulate(float t, bool withChildren, bool restart)
        {
            time = restart ? t : time + t;
            m_playing = false;
            if (withChildren) foreach (ParticleSystem c in Children()) c.Simulate(t, false, restart);
        }

        /// <summary>
        /// New particles all sit at the transform's position with no velocity and never move,
        /// unlike Unity, which places them by the shape module and gives them a start speed.
        /// </summary>
        public void Emit(int count)
        {
            DropDead();
            Vector3 origin = transform != null ? transform.position : Vector3.zero;
            for (int i = 0; i < count && m_particles.Count < maxParticles; i++)
            {
                Particle p = new Particle();
                p.position = origin;
                p.remainingLifetime = startLifetime;
                p.m_born = Time.time;
                m_particles.Add(p);
            }
        }

        public int GetParticles(Particle[] particles)
        {
            DropDead();
            int n = Math.Min(particles.Length, m_particles.Count);
            for (int i = 0; i < n; i++) particles[i] = m_particles[i];
            return n;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            m_particles.Clear();
            for (int i = 0; i < size && i < particles.Length; i++) m_particles.Add(particles[i]);
        }
    }
}
