/*
 * Moves the camera forward at a speed that rises while a mouse button is held and falls back when
 * it is released, with the ambient volume tied to that speed.
 */
using UnityEngine;

public class DemoDesert : DemoTemplate
{
    public GameObject cameraControl;
    private float actualSpeed;

    public AudioSource[] ambientAudio;
    public float minSpeed;
    public float maxSpeed;
    public float minVolume;
    public float maxVolume;
    public float acceleration;
    public float drag;

    private void Awake()
    {
        this.actualSpeed = this.minSpeed;
        foreach (AudioSource audio in this.ambientAudio)
            audio.volume = this.minVolume;

        this.Invoke("GoToNextScene", timeToNextScene);
    }

    private void Update()
    {
        if (Input.GetKey(KeyCode.Escape))
            Application.Quit();

        if (Input.GetMouseButton(0) || Input.GetMouseButton(1))
        {
            // The bound is tested before the step, so speed can pass maxSpeed by one frame's step
            // before it is set back on the next frame.
            if (this.actualSpeed < this.maxSpeed)
                this.actualSpeed += this.acceleration * Time.deltaTime;
            else
                this.actualSpeed = this.maxSpeed;

            // Volume is linear in speed: with speeds 1 to 5 and volumes 0.2 to 1, a speed of 3
            // gives 0.6.
            foreach (AudioSource audio in this.ambientAudio)
                audio.volume = this.minVolume + (this.maxVolume - this.minVolume) * ((this.actualSpeed - this.minSpeed) / (this.maxSpeed - this.minSpeed));
        }
        else
        {
            if (this.actualSpeed > this.minSpeed)
                this.actualSpeed -= this.drag * Time.deltaTime;
            else
                this.actualSpeed = this.minSpeed;

            foreach (AudioSource audio in this.ambientAudio)
                audio.volume = this.minVolume + (this.maxVolume - this.minVolume) * ((this.actualSpeed - this.minSpeed) / (this.maxSpeed - this.minSpeed));
        }

        // Translate uses the camera's own axes by default, so this object's forward vector is
        // applied in camera space.
        this.cameraControl.transform.Translate(this.transform.forward * this.actualSpeed * Time.deltaTime);
    }
}
