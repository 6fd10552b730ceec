/*
 * Keeps master, effects and music volume as whole levels from 0 to 10, and maps each to a 0 to 1
 * volume by dividing by 10. Master goes to AudioListener.volume, while effects and music go to
 * each AudioSource registered in SFXSources or MusicSources, which are created in Start. FadeOut
 * and FadeIn ramp the listener volume over a duration without changing the stored master level.
 */
using System.Collections;
using UnityEngine;

public class GameVolume : MonoBehaviour
{
    public int gameMasterVolume = 10;
    public int gameSFXVolume = 10;
    public int gameMusicVolume = 10;

    public System.Collections.ArrayList SFXSources;
    public System.Collections.ArrayList MusicSources;

    private AudioListener listener;

    // Use this for initialization
    void Start()
    {
        SFXSources = new System.Collections.ArrayList();
        MusicSources = new System.Collections.ArrayList();
    }

    public void SetMasterVolume(int newVolume)
    {
        // Out-of-range input is clamped: 12 stores 10 and gives volume 1.0, -3 stores 0, and 7
        // gives 0.7.
        if (newVolume < gameMasterVolume)
        {
            gameMasterVolume = Mathf.Max(0, newVolume);
        }
        else
        {
            gameMasterVolume = Mathf.Min(10, newVolume);
        }
        AudioListener.volume = (float)gameMasterVolume / 10f;
    }

    public void SetSFXVolume(int newVolume)
    {
        if (newVolume < gameSFXVolume)
        {
            gameSFXVolume = Mathf.Max(0, newVolume);
        }
        else
        {
            gameSFXVolume = Mathf.Min(10, newVolume);
        }

        // Only sources already in the list change. The foreach casts each element to AudioSource.
        foreach (AudioSource source in SFXSources)
        {
            source.volume = (float)gameSFXVolume / 10f;
        }
    }

    public void SetMusicVolume(int newVolume)
    {
        if (newVolume < gameMusicVolume)
        {
            gameMusicVolume = Mathf.Max(0, newVolume);
        }
        else
        {
            gameMusicVolume = Mathf.Min(10, newVolume);
        }

        foreach (AudioSource source in MusicSources)
        {
            source.volume = (float)gameMusicVolume / 10f;
        }
    }

    public void FadeOut(float duration)
    {
        StartCoroutine(FadeOutCoroutine(duration));
    }

    /// <summary>
    /// Scales the listener between the master volume and silence; with master 8, halfway through
    /// gives 0.8 × 0.5 = 0.4. A duration of 0 makes the step infinite, and the Min clamp turns that
    /// into a single frame.
    /// </summary>
    private IEnumerator FadeOutCoroutine(float duration)
    {
        float progress = 1f;

        while (progress > 0f)
        {
            progress -= Mathf.Min(Time.deltaTime / duration, progress);
            AudioListener.volume = (float)gameMasterVolume / 10f * progress;

            yield return null;
        }
    }

    public void FadeIn(float duration)
    {
        StartCoroutine(FadeInCoroutine(duration));
    }

    /// <summary>
    /// Mirror of the fade out that ends exactly at the master volume, because the last step is
    /// clamped to 1 - progress.
    /// </summary>
    private IEnumerator FadeInCoroutine(float duration)
    {
        float progress = 0f;

        while (progress < 1f)
        {
            progress += Mathf.Min(Time.deltaTime / duration, 1f - progress);
            AudioListener.volume = (float)gameMasterVolume / 10f * progress;

            yield return null;
        }
    }
}
