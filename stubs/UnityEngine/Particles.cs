// Stand-in for Unity's UnityEngine.ParticleSystem: it keeps the values the scripts set; no particle is drawn.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public float emissionRate = 10f;
        public float startSpeed = 5f;
        public bool isPlaying { get; private set; } = true;
        public bool isPaused { get; private set; }

        public void Play() { isPlaying = true; isPaused = false; }
        public void Pause() { isPlaying = false; isPaused = true; }
    }
}
