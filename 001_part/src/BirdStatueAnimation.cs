/*
 * Drives a statue with one open/close clip and one cry clip on a legacy Animation, plus matching
 * sounds. SetState queues an open or close that waits while isAnimating is set. Activate plays the
 * cry and holds isAnimating for about 5.5 seconds, then crossfades back to the open clip at the
 * pose matching the last requested state. targetState always holds the latest request, so queued
 * calls collapse to it.
 */
using System.Collections;
using UnityEngine;

public class BirdStatueAnimation : Activable {
    private Animation birdAnimation;
    public AudioClip birdCry;
    private bool isAnimating;
    private AudioSource audioSource;
    public AudioClip birdOpen;
    public AudioClip birdClose;
    private bool currentState;
    private bool targetState;

    private void Awake() {
        birdAnimation = GetComponent<Animation>();
        // Playing the clip at speed 0 freezes it on its first frame, the closed pose, before any
        // request arrives.
        birdAnimation["passaro_metal_open"].speed = 0;
        birdAnimation.Play("passaro_metal_open");

        audioSource = GetComponent<AudioSource>();
    }

    public void SetState(bool isOpen) {
        StartCoroutine(OpenClose(isOpen));
    }

    private IEnumerator OpenClose(bool isOpen) {
        // Stored before waiting, so when several calls resume together the first one acts on the
        // latest request and the rest find nothing left to do.
        targetState = isOpen;

        while (isAnimating) {
            yield return null;
        }

        if (targetState != currentState) {
            isAnimating = true;
            currentState = targetState;

            if (targetState == true) {
                birdAnimation["passaro_metal_open"].speed = 1;
                birdAnimation["passaro_metal_open"].normalizedTime = 0;
                audioSource.clip = birdOpen;
            } else {
                birdAnimation["passaro_metal_open"].speed = -1;
                birdAnimation["passaro_metal_open"].normalizedTime = 1;
                audioSource.clip = birdClose;
            }

            birdAnimation.Play("passaro_metal_open");
            audioSource.Play();

            yield return new WaitForSeconds(birdAnimation["passaro_metal_open"].length);

            isAnimating = false;
        }
    }

    override public void Activate() {
        isAnimating = true;
        birdAnimation["passaro_metal_cry"].speed = 1;

        if (birdAnimation["passaro_metal_cry"].time < 0) {
            birdAnimation["passaro_metal_cry"].time = 0;
        }

        birdAnimation.CrossFade("passaro_metal_cry", 1);
        StartCoroutine(Cry());
    }

    private IEnumerator Cry() {
        yield return new WaitForSeconds(3);

        AudioSource.PlayClipAtPoint(birdCry, transform.position);

        yield return new WaitForSeconds(2);

        birdAnimation.CrossFade("passaro_metal_open");

        if (targetState == true) {
            birdAnimation["passaro_metal_open"].normalizedTime = 1;
        } else {
            birdAnimation["passaro_metal_open"].normalizedTime = 0;
        }

        yield return new WaitForSeconds(0.5f);

        isAnimating = false;
    }
}
