/*
 * Drives a cave demo scene in which a mouse click plays a push animation with a sound, while the
 * camera shakes by itself at random intervals until the scene change fires. ShakeCave reschedules
 * itself on every call, and the running flag allows only one push sequence at a time.
 */
using UnityEngine;
using System.Collections;

public class DemoCaves : DemoTemplate
{
    /// <summary>
    /// Stays true from a click until the push and its cooldown finish, so clicks during that span
    /// are ignored.
    /// </summary>
    private bool running = false;
    [SerializeField] public Animator character;
    [SerializeField] public CameraControl cameraControl;
    [SerializeField] public ParticleSystem particles;

    [SerializeField] public float pushDuration;
    [SerializeField] public float pushCooldown;
    [SerializeField] public AudioClip[] pushSound;

    [SerializeField] public float shakeIntensityMin;
    [SerializeField] public float shakeIntensityMax;
    [SerializeField] public float shakeDurationMin;
    [SerializeField] public float shakeDurationMax;
    [SerializeField] public int shakeParticleBurstMin;
    [SerializeField] public int shakeParticleBurstMax;
    [SerializeField] public float shakeCooldownMin;
    [SerializeField] public float shakeCooldownMax;
    [SerializeField] public AudioClip[] shakeSound;

    private void Awake()
    {
        // The delay is a random point between the cooldown bounds: with 2 and 6 and Random.value
        // 0.25 it is 3 seconds.
        this.Invoke("ShakeCave", this.shakeCooldownMin + (this.shakeCooldownMax - this.shakeCooldownMin) * Random.value);
        this.Invoke("GoToNextScene", timeToNextScene);
    }

    private void Update()
    {
        if (Input.GetKey(KeyCode.Escape))
            Application.Quit();

        if (Input.GetMouseButton(0) || Input.GetMouseButton(1))
        {
            if (!this.running)
            {
                this.running = true;
                this.StartCoroutine(this.AnimationCoroutine());
            }
        }
    }

    private IEnumerator AnimationCoroutine()
    {
        this.character.SetBool("Pushing", true);

        // The push sound plays halfway through pushDuration, between the two half waits.
        yield return new WaitForSeconds(this.pushDuration / 2);

        if (this.pushSound.Length > 0)
            AudioSource.PlayClipAtPoint(this.pushSound[Random.Range(0, this.pushSound.Length)], this.character.transform.position);

        yield return new WaitForSeconds(this.pushDuration / 2);
        this.character.SetBool("Pushing", false);

        yield return new WaitForSeconds(this.pushCooldown);
        this.running = false;
    }

    private void ShakeCave()
    {
        this.cameraControl.ShakeCamera(this.shakeIntensityMin + (this.shakeIntensityMax - this.shakeIntensityMin) * Random.value,
            this.shakeDurationMin + (this.shakeDurationMax - this.shakeDurationMin) * Random.value);
        if (this.particles)
            this.particles.Emit(Random.Range(this.shakeParticleBurstMin, this.shakeParticleBurstMax));
        // The sound comes from the particle system if one is set, otherwise from the camera.
        if (this.shakeSound.Length > 0)
            AudioSource.PlayClipAtPoint(this.shakeSound[Random.Range(0, this.shakeSound.Length)], (this.particles ? this.particles.transform : this.cameraControl.transform).position);
        // Rescheduling here keeps the shakes going for the whole scene.
        this.Invoke("ShakeCave", this.shakeCooldownMin + (this.shakeCooldownMax - this.shakeCooldownMin) * Random.value);
    }
}
