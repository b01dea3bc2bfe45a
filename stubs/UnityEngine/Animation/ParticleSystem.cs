// Stand-in for the engine's UnityEngine.ParticleSystem (5.x API). Nothing is drawn, but
// particles exist: while playing, the system emits `emissionRate` particles a second at its
// position for `duration` seconds (again and again if looping), up to maxParticles, each living
// startLifetime seconds on the loop's scaled clock. GetParticles/SetParticles read and write
// the live ones.
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float startLifetime { get; set; }
            public float lifetime { get; set; }
            public float remainingLifetime { get { return lifetime; } set { lifetime = value; } }
            public Color32 startColor { get; set; }
            public float startSize { get; set; }
        }

        // The shape module is a view onto its system, so a copy still changes the system.
        public struct ShapeModule
        {
            private readonly ParticleSystem system;

            internal ShapeModule(ParticleSystem system) { this.system = system; }

            public float angle { get { return system.shapeAngle; } set { system.shapeAngle = value; } }
            public float radius { get { return system.shapeRadius; } set { system.shapeRadius = value; } }
        }

        private readonly List<Particle> live = new List<Particle>();
        private bool playing;
        private bool emitting;
        private float playedFor;
        private float emitted;
        private float lastClock = -1f;
        private float shapeAngle = 25f;
        private float shapeRadius = 1f;

        public float duration { get; set; } = 5f;
        public bool loop { get; set; } = true;
        public float startLifetime { get; set; } = 5f;
        public Color startColor { get; set; } = Color.white;
        public float startSize { get; set; } = 1f;
        public float startSpeed { get; set; } = 5f;
        public float emissionRate { get; set; } = 10f;
        public int maxParticles { get; set; } = 1000;
        public float playbackSpeed { get; set; } = 1f;

        public ShapeModule shape
        {
            get { return new ShapeModule(this); }
        }

        public bool isPlaying
        {
            get { Advance(); return playing; }
        }

        public bool isStopped
        {
            get { Advance(); return !playing && live.Count == 0; }
        }

        public int particleCount
        {
            get { Advance(); return live.Count; }
        }

        public void Play(bool withChildren = true)
        {
            Advance();
            if (!playing) { playedFor = 0f; emitted = 0f; }
            playing = true;
            emitting = true;
            if (withChildren) foreach (var child in Children()) child.Play(false);
        }

        public void Stop(bool withChildren = true)
        {
            Advance();
            emitting = false;
            playing = false;
            if (withChildren) foreach (var child in Children()) child.Stop(false);
        }

        public void Clear(bool withChildren = true)
        {
            live.Clear();
            if (withChildren) foreach (var child in Children()) child.Clear(false);
        }

        public bool IsAlive(bool withChildren = true)
        {
            Advance();
            if (playing || live.Count > 0) return true;
            if (withChildren) foreach (var child in Children()) if (child.IsAlive(false)) return true;
            return false;
        }

        public int GetParticles(Particle[] particles)
        {
            Advance();
            var count = Mathf.Min(particles.Length, live.Count);
            for (var i = 0; i < count; i++) particles[i] = live[i];
            return count;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            // SetParticles and Clear do not bring the clock up to date first, so the next read
            // also ages the particles written here by the time that passed before this call. Unity
            // simulates every frame, so it ages them only from then on.
            live.Clear();
            for (var i = 0; i < size && i < particles.Length; i++)
                if (particles[i].lifetime > 0f) live.Add(particles[i]);
        }

        /// <summary>
        /// Every particle here, including those the timed emission in Advance makes through
        /// Emit(1), starts at the transform's position with zero velocity and so never moves.
        /// startSpeed and the shape's angle and radius play no part in this stub, whereas Unity
        /// spreads particles over the shape and gives them startSpeed.
        /// </summary>
        public void Emit(int count)
        {
            for (var i = 0; i < count && live.Count < maxParticles; i++)
            {
                live.Add(new Particle
                {
                    position = transform.position,
                    startLifetime = startLifetime,
                    lifetime = startLifetime,
                    startColor = startColor,
                    startSize = startSize,
                });
            }
        }

        private IEnumerable<ParticleSystem> Children()
        {
            foreach (var system in GetComponentsInChildren<ParticleSystem>(true))
                if (system != this) yield return system;
        }

        // Ages the live particles and emits new ones for the loop time passed since the last look.
        private void Advance()
        {
            var now = Time.time;
            var step = lastClock < 0f ? 0f : (now - lastClock) * playbackSpeed;
            lastClock = now;
            if (step <= 0f) return;
            for (var i = live.Count - 1; i >= 0; i--)
            {
                var p = live[i];
                p.lifetime -= step;
                p.position += p.velocity * step;
                if (p.lifetime <= 0f) live.RemoveAt(i); else live[i] = p;
            }
            if (!playing) return;
            playedFor += step;
            if (emitting)
            {
                // Each particle due in this step is born at its own time and has aged since.
                var emitUntil = loop ? playedFor : Mathf.Min(playedFor, duration);
                var first = Mathf.FloorToInt(emitted * emissionRate) + 1;
                var last = Mathf.FloorToInt(emitUntil * emissionRate);
                emitted = emitUntil;
                for (var n = first; n <= last && emissionRate > 0f; n++)
                {
                    var age = playedFor - n / emissionRate;
                    if (age >= startLifetime) continue;
                    if (live.Count >= maxParticles) break;
                    Emit(1);
                    var born = live[live.Count - 1];
                    born.lifetime = startLifetime - age;
                    live[live.Count - 1] = born;
                }
                if (!loop && playedFor >= duration) emitting = false;
            }
            if (!emitting && live.Count == 0) playing = false;
        }
    }
}
