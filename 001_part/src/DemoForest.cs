/*
 * Builds a forest demo where holding a mouse button raises particle emission and ramps a density
 * from 0 to 1. That density drives both audio volume and light intensity, and releasing the button
 * lowers everything again.
 */
using UnityEngine;

public class DemoForest : DemoTemplate
{
    public ParticleSystem particles;
    public Light[] lights;
    public AudioSource[] particleAudio;
    public Animator character;

    public float minEmission;
    public float maxEmission;

    public float minVolume;
    public float maxVolume;

    public float lifeTime;
    public float minIntensity;
    public float maxIntensity;
    /// <summary>
    /// A ramp value kept between 0 and 1; every light and sound reads from it.
    /// </summary>
    private float particleDensity;

    private void Awake()
    {
        this.particleDensity = 0;

        // Emission switches instantly between min and max, unlike the gradual density ramp.
        this.particles.emissionRate = this.minEmission;
        foreach (AudioSource audio in this.particleAudio)
            audio.volume = this.minVolume;

        this.character.Play("LyingDown", 0);

        this.Invoke("GoToNextScene", timeToNextScene);
    }

    private void Update()
    {
        if (Input.GetKey(KeyCode.Escape))
            Application.Quit();

        if (Input.GetMouseButton(0) || Input.GetMouseButton(1))
        {
            this.particles.emissionRate = this.maxEmission;
            // The step is clamped: with lifeTime 2 the density climbs 0.5 per second and stops at
            // exactly 1 after two seconds of holding.
            this.particleDensity += Mathf.Min(Time.deltaTime / this.lifeTime, 1 - this.particleDensity);

            foreach (AudioSource audio in this.particleAudio)
                audio.volume = this.minVolume + (this.maxVolume - this.minVolume) * this.particleDensity;
        }
        else
        {
            this.particles.emissionRate = this.minEmission;
            // Falls at the same rate and stops at exactly 0.
            this.particleDensity -= Mathf.Min(Time.deltaTime / this.lifeTime, this.particleDensity);

            foreach (AudioSource audio in this.particleAudio)
                audio.volume = this.minVolume + (this.maxVolume - this.minVolume) * this.particleDensity;
        }

        // Intensity is linear in density, so a density of 0.5 gives the midpoint between
        // minIntensity and maxIntensity.
        foreach (Light light in this.lights)
            light.intensity = this.minIntensity + (this.maxIntensity - this.minIntensity) * this.particleDensity;
    }
}
