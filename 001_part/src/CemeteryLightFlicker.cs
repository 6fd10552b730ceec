/*
 * Sets a Light's intensity between min and max each frame; Activate toggles between a sine flicker
 * and a fade toward minIntensity.
 */
using UnityEngine;

public class CemeteryLightFlicker : Activable {
	public float minIntensity;
	public float maxIntensity;
	public float frequency;
	public float randomize;

	private float randomizeValue;
	private float progress;
	private float progressTime;

	private bool activated;

	private Light lightComponent;
	
	void Awake() {
		lightComponent = GetComponent<Light>();
		lightComponent.intensity = minIntensity;
		progress = 0.0f;
		progressTime = 0.0f;
		activated = false;
	}
	
	void Update() {
		// The clock runs 1 to 1+randomize times real time, which jitters the wave's pace.
		progressTime += Time.deltaTime * (1.0f + Random.value * randomize);
	
		if (activated) {
			progress = (Mathf.Sin(frequency * progressTime) + 1.0f) / 2.0f;
		} else {
			// While off, progress closes 10% of its gap to zero each frame.
			progress = Mathf.Lerp(progress, 0, 0.1f);
		}

		lightComponent.intensity = Mathf.Lerp(minIntensity, maxIntensity, progress);

	}

	public override void Activate (){
		activated = ! activated;
	}
}
