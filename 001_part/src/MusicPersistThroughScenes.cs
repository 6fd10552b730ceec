/*
 * Keeps its music source across scene loads and fades its volume linearly to a target over a given
 * duration.
 */
using UnityEngine;
using System.Collections;

public class MusicPersistThroughScenes : MonoBehaviour
{
	private AudioSource music;
	int semaphore;
	
	void Awake()
	{
		DontDestroyOnLoad(this);

		music = GetComponent<AudioSource>();
	}

	public void FadeTo(float targetVolume, float fadeDuration)
	{
		StartCoroutine(FadeToCoroutine(targetVolume, fadeDuration));
	}

	IEnumerator FadeToCoroutine(float targetVolume, float fadeDuration)
	{
		float progress = 0;
		float currentVolume = music.volume;

		// Each new fade bumps semaphore, so an older fade sees a mismatch on its next step and
		// stops.
		semaphore++;
		int currentSemaphore = semaphore;

		while (progress < 1)
		{
			if(currentSemaphore != semaphore)
			{
				break;
			}

			progress += Mathf.Min(Time.deltaTime / fadeDuration, 1 - progress);
			music.volume = Mathf.Lerp(currentVolume, targetVolume, progress);
			yield return null;
		}
	}
}
