/*
 * Runs a water demo where holding a mouse button raises particle emission and the camera's sway
 * speed and sway range; releasing eases them back. Each second a new target is picked around the
 * pivot's start position, and the pivot accelerates toward it on x and y while the camera keeps
 * looking at it. One-shot sounds play at random intervals if any clips are set, alongside the
 * inherited scene change.
 */
using UnityEngine;

public class DemoWaters : DemoTemplate
{
    public ParticleSystem particles;
    public GameObject cameraControl;
    public GameObject pivot;
    public AudioSource[] continuousSound;
    public AudioClip[] oneShotSound;
    public Animator character;

    public float minEmission;
    public float maxEmission;

    public float minVolume;
    public float maxVolume;

    public float minOneShotCooldown;
    public float maxOneShotCooldown;

    /// <summary>
    /// The pivot's start position; every sway target is picked around it.
    /// </summary>
    private Vector3 pivotRoot;

    public float minIntensity;
    public float maxIntensity;
    public float accelerationItensity;
    public float slowdownItensity;
    /// <summary>
    /// Radius of the sphere that targets are drawn from; it ramps between minIntensity and
    /// maxIntensity.
    /// </summary>
    private float actualIntensity;

    public float minSpeed;
    public float maxSpeed;
    public float accelerationSpeed;
    public float slowdownSpeed;
    /// <summary>
    /// Serves as the pivot's acceleration per second, its speed cap on each axis, and the source of
    /// the continuous volume.
    /// </summary>
    private float actualSpeed;

    /// <summary>
    /// Seconds until the next target is picked; it is 0 at start, so the first frame picks one.
    /// </summary>
    private float nextPivotTime;
    private Vector3 nextPivot;
    /// <summary>
    /// Carries over between frames, so the pivot overshoots its target and swings back.
    /// </summary>
    private Vector3 pivotVelocity;

    private void Awake()
    {
        this.particles.emissionRate = this.minEmission;
        this.actualIntensity = this.minIntensity;
        this.actualSpeed = this.minSpeed;

        this.pivotRoot = this.pivot.transform.position;
        this.nextPivotTime = 0;
        
        this.character.Play("Drowning", 0);

        // Scheduled only when clips exist, because PlayOneShotSound indexes the array without
        // checking it.
        if (this.oneShotSound.Length > 0)
            this.Invoke("PlayOneShotSound", this.minOneShotCooldown + (this.maxOneShotCooldown - this.minOneShotCooldown) * Random.value);

        this.Invoke("GoToNextScene", timeToNextScene);
    }

    private void Update()
    {
        if (Input.GetKey(KeyCode.Escape))
            Application.Quit();

        if (Input.GetMouseButton(0) || Input.GetMouseButton(1))
        {
            this.particles.emissionRate = this.maxEmission;
            
            if (this.actualSpeed < this.maxSpeed)
                this.actualSpeed += this.accelerationSpeed * Time.deltaTime;
            else
                this.actualSpeed = this.maxSpeed; 

            if (this.actualIntensity < this.maxIntensity)
                this.actualIntensity += this.accelerationItensity * Time.deltaTime;
            else
                this.actualIntensity = this.maxIntensity;
        }
        else
        {
            this.particles.emissionRate = this.minEmission;

            if (this.actualSpeed > this.minSpeed)
                this.actualSpeed -= this.slowdownSpeed * Time.deltaTime;
            else
                this.actualSpeed = this.minSpeed;

            if (this.actualIntensity > this.minIntensity)
                this.actualIntensity -= this.slowdownItensity * Time.deltaTime;
            else
                this.actualIntensity = this.minIntensity;
        }

        // Volume is linear in speed and sits halfway between minVolume and maxVolume at the middle
        // speed.
        foreach (AudioSource audio in this.continuousSound)
            audio.volume = this.minVolume + (this.maxVolume - this.minVolume) * ((this.actualSpeed - this.minSpeed) / (this.maxSpeed - this.minSpeed));

        this.nextPivotTime -= Time.deltaTime;
        if (this.nextPivotTime <= 0)
        {
            // Adding 1 instead of setting it keeps the one-second rhythm even when a frame runs
            // past zero.
            this.nextPivotTime += 1;
            // insideUnitSphere has a length of at most 1, so the target lies within
            // actualIntensity of pivotRoot.
            this.nextPivot = this.pivotRoot + Random.insideUnitSphere * this.actualIntensity;
        }

        // Each axis steers on its own: with actualSpeed 2, velocity gains 2 per second toward the
        // target and is capped at plus or minus 2.
        if (this.nextPivot.x > this.pivot.transform.position.x)
        {
            this.pivotVelocity.x += this.actualSpeed * Time.deltaTime;
            if (this.pivotVelocity.x > this.actualSpeed)
                this.pivotVelocity.x = this.actualSpeed;
        }
        else if (this.nextPivot.x < this.pivot.transform.position.x)
        {
            this.pivotVelocity.x -= this.actualSpeed * Time.deltaTime;
            if (this.pivotVelocity.x < -this.actualSpeed)
                this.pivotVelocity.x = -this.actualSpeed;
        }

        if (this.nextPivot.y > this.pivot.transform.position.y)
        {
            this.pivotVelocity.y += this.actualSpeed * Time.deltaTime;
            if (this.pivotVelocity.y > this.actualSpeed)
                this.pivotVelocity.y = this.actualSpeed;
        }
        else if (this.nextPivot.y < this.pivot.transform.position.y)
        {
            this.pivotVelocity.y -= this.actualSpeed * Time.deltaTime;
            if (this.pivotVelocity.y < -this.actualSpeed)
                this.pivotVelocity.y = -this.actualSpeed;
        }

        // Only x and y are steered, so z velocity stays at zero; Translate moves the pivot along
        // its own axes.
        this.pivot.transform.Translate(this.pivotVelocity * Time.deltaTime);
        // The camera only turns toward the pivot and is never moved here.
        this.cameraControl.transform.LookAt(this.pivot.transform.position);
    }

    private void PlayOneShotSound()
    {
        AudioSource.PlayClipAtPoint(this.oneShotSound[Random.Range(0, this.oneShotSound.Length)], this.cameraControl.transform.position);
        // Reschedules itself with a fresh random delay on every call.
        this.Invoke("PlayOneShotSound", this.minOneShotCooldown + (this.maxOneShotCooldown - this.minOneShotCooldown) * Random.value);
    }
}
