/*
 * Fades the volume of the sibling AudioSource toward a target over a duration, one step per frame.
 * Each fade bumps a shared counter when it starts, and a running fade that sees the counter change
 * stops, so only the newest fade keeps going.
 */
using System.Collections;
using UnityEngine;

public class AudioVolumeControl : MonoBehaviour {
    private AudioSource audioSource;
    private int semaphore;

    private void Awake() {
        audioSource = GetComponent<AudioSource>();
    }

    public void FadeTo(float targetVolume, float fadeDuration) {
        StartCoroutine(FadeToCoroutine(targetVolume, fadeDuration));
    }
    
    private IEnumerator FadeToCoroutine(float targetVolume, float fadeDuration) {
        float progress = 0;
        float currentVolume = audioSource.volume;

        semaphore++;
        int currentSemaphore = semaphore;

        while (progress < 1) {
            if (currentSemaphore != semaphore) {
                break;
            }

            progress += Mathf.Min(Time.deltaTime / fadeDuration, 1-progress);
            audioSource.volume = Mathf.Lerp(currentVolume, targetVolume, progress);

            yield return null;
        }
    }
}
