/*
 * Sets one audio layer's volume as the product of two fades, each mapped into its own min to max
 * range. Activate toggles the enable fade, which moves over enableFadeTime seconds in a coroutine.
 * Update runs the event fade, which falls over eventFadeOutTime once eventTimer passes
 * eventFadeInterval and rises otherwise. ResetEventTimer restarts that clock.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MusicBehaviour : Activable {

	[SerializeField] public bool activated;
	
	[SerializeField] public float enableFadeTime = 1;
	private float enableFadeValue = 1;
	[SerializeField] public float enableVolumeMin;
	[SerializeField] public float enableVolumeMax = 1;

	[SerializeField] public float eventFadeInterval = 200;
	[SerializeField] public float eventFadeOutTime = 100;
	[SerializeField] public float eventFadeInTime = 1;
	[SerializeField] public float eventVolumeMin;
	[SerializeField] public float eventVolumeMax = 1;
	private float eventFadeValue = 1;
	private float eventTimer = 0;

	[SerializeField] public bool ignoreStartMusicState;


	private AudioSource layer;

	// Use this for initialization
	void Awake () {
		layer = GetComponent<AudioSource>();
		// Unless ignoreStartMusicState is set, the layer starts enabled only if activated; when it
		// is set, the AudioSource's own volume seeds the enable fade.
		if(!ignoreStartMusicState) {
			if(!activated) {
				enableFadeValue = 0;
			}
		}
		else {
			enableFadeValue = layer.volume;
		}
		// With an enable range of 0 to 1 at 0.5 and an event range of 0.2 to 1 at 1, the volume is
		// 0.5 × 1 = 0.5.
		layer.volume = (enableVolumeMin + (enableVolumeMax - enableVolumeMin) * enableFadeValue) * (eventVolumeMin + (eventVolumeMax - eventVolumeMin) * eventFadeValue);
	}

	void Start() {
		layer.Play();
	}

	void Update()
	{
		eventTimer += Time.deltaTime;

		if(eventTimer > eventFadeInterval)
		{
			// Mathf.Min limits each step so the value stops exactly at 0 or 1.
			eventFadeValue -= Mathf.Min(Time.deltaTime / eventFadeOutTime, eventFadeValue);
		}
		else
		{
			eventFadeValue += Mathf.Min(Time.deltaTime / eventFadeInTime, 1 - eventFadeValue);
		}

		layer.volume = (enableVolumeMin + (enableVolumeMax - enableVolumeMin) * enableFadeValue) * (eventVolumeMin + (eventVolumeMax - eventVolumeMin) * eventFadeValue);
	}

	public override void Activate()
	{
		if(activated)
		{
			StartCoroutine(FadeOut());
		}
		else
		{
			StartCoroutine(FadeIn());
		}

		activated = !activated;
	}

	// when you enter an ambience area
	IEnumerator FadeIn()
    {
		while (enableFadeValue < 1)
        {
            // Each fade coroutine quits once activated flips back, so a newer opposite fade takes
            // over.
            enableFadeValue += Mathf.Min(Time.deltaTime / enableFadeTime, 1 - enableFadeValue);
            yield return null;
            if(!activated) break;
		}
	}

	// when you exit an ambience area
	IEnumerator FadeOut()
    {
        while (enableFadeValue > 0)
        {
            enableFadeValue -= Mathf.Min(Time.deltaTime / enableFadeTime, enableFadeValue);
            yield return null;
            if (activated) break;
        }
	}

	public void ResetEventTimer()
	{
		eventTimer = 0;
	}
}
