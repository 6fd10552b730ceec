/*
 * Drives a Light's intensity along a sine wave between minIntensity and maxIntensity, easing
 * toward it each frame and optionally re-randomizing wave speed near peaks and troughs; Pause and
 * Resume toggle this.
 */
using UnityEngine;


public class LightFlicker : MonoBehaviour
{
	public float minIntensity;
	public float maxIntensity;
	public float variationSpeed;
	public float random;

	private float currentRandom;
	private float progress;
	private Light lightComponent;

	private bool isFlicker = true;


	void Awake ()
	{
		lightComponent = GetComponent<Light> ();
		progress = 0;
	}

	void Update ()
	{
		if (isFlicker) {
			// Maps sine from -1..1 to 0..1, so a sine of 0 gives 0.5.
			progress = (Mathf.Sin ((variationSpeed + currentRandom) * Time.time) + 1) / 2;
			// Closes a tenth of the gap per frame, so easing depends on frame rate.
			lightComponent.intensity = Mathf.Lerp (lightComponent.intensity, minIntensity + progress * (maxIntensity - minIntensity), 0.1f);

			if (random != 0) {
				// Near either extreme, adds a new speed offset between 0 and random.
				if (progress > 0.95f) {
					currentRandom = Random.Range (0f, random);
				} else if (progress < 0.05f) {
					currentRandom = Random.Range (0f, random);
				}
			}
		}
	}

	public void Pause ()
	{
		isFlicker = false;
	}

	public void Resume ()
	{
		isFlicker = true;
	}


}
