using System.Collections;
using UnityEngine;

public class ScreenFade : MonoBehaviour
{
    private Texture2D texture;
    private float alpha;
    private Color color;
    private Rect screenRect;
    private bool draw;
    private int semaphore;

    private void Awake()
    {
        ResetResolution();

        texture = new Texture2D(1, 1);
        texture.SetPixel(0, 0, Color.white);
        texture.Apply();

        draw = true;
        semaphore = 0;
        alpha = 1f;
        FadeIn(2f, Color.black);
    }

    /// <summary>
    /// Covers the largest mode the display lists (Screen.resolutions runs from the smallest up), so
    /// the overlay fills any window on it, also before a new resolution applies at the frame's end.
    /// </summary>
    public void ResetResolution()
    {
        Resolution[] modes = Screen.resolutions;
        if (modes.Length > 0)
            screenRect = new Rect(0f, 0f, modes[modes.Length - 1].width, modes[modes.Length - 1].height);
        else
            screenRect = new Rect(0f, 0f, 2000, 2000f);
    }

    void OnGUI()
    {
        if (draw)
        {
            GUI.depth = 0;
            GUI.color = new Color(color.r, color.g, color.b, alpha);
            GUI.DrawTexture(screenRect, texture);
        }
    }

    public void FadeOut(float duration, Color fadeColor)
    {
        color = fadeColor;
        StartCoroutine(Fade(1f, duration));

    }

    public void FadeIn(float duration, Color fadeColor)
    {
        color = fadeColor;
        StartCoroutine(Fade(0f, duration));

    }

    /// <summary>
    /// Each call bumps semaphore and keeps its own copy; a fade that sees a different value has
    /// been superseded and stops, so only the newest fade keeps changing alpha.
    /// </summary>
    IEnumerator Fade(float targetAlpha, float duration)
    {
        semaphore++;

        int currentSemaphore = semaphore;

        if (targetAlpha == 1f)
        {
            draw = true;
            if (duration <= 0f)
                alpha = targetAlpha;

            while (alpha != targetAlpha)
            {
                // The step is capped at the remaining gap so alpha lands exactly on 1 and the !=
                // loop ends; with duration 2 at 60 fps a step is about 0.0083.
                alpha += Mathf.Min(Time.deltaTime / duration, 1f - alpha);

                if (currentSemaphore != semaphore)
                    yield break;

                yield return null;
            }
        }
        else
        {
            // A zero or negative duration would divide by zero below, so alpha jumps straight to
            // the target.
            if (duration <= 0f)
                alpha = targetAlpha;

            while (alpha != targetAlpha)
            {
                alpha -= Mathf.Min(Time.deltaTime / duration, alpha);

                if (currentSemaphore != semaphore)
                    break;

                yield return null;
            }

            // An interrupted fade-in leaves the overlay drawn for the newer fade, even when its
            // last step took alpha to 0.
            if (alpha == targetAlpha && currentSemaphore == semaphore)
                draw = false;
        }
    }
}
