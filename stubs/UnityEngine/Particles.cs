// Stand-in for Unity's UnityEngine.ParticleSystem: it keeps the values the scripts set; no particle is drawn.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public float emissionRate = 10f;
        public float startSpeed = 5f;
        public bool isPlaying { get; private set; } = true;
        public bool isPaused { get; private set; }
        /// <summary>Particles emitted so far; none dies, since nothing is simulated.</summary>
        public int particleCount { get; private set; }

        public EmissionModule emission { get { return new EmissionModule(this); } }

        public void Play() { isPlaying = true; isPaused = false; }
        public void Pause() { isPlaying = false; isPaused = true; }
        public void Emit(int count) { particleCount += count; }

        /// <summary>A view of the system's emission: writes reach the system.</summary>
        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public MinMaxCurve rateOverTime { set { system.emissionRate = value.constant; } }
        }

        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant) { this.constant = constant; }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }
    }
}
