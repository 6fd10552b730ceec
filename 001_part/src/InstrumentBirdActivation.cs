using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InstrumentBirdActivation : Activable
{
    public AudioClip birdSong;
    private bool isActivated;
    private bool isRevealing;
    /// <summary>
    /// The first activation shows the bird; any later one fades it away. An activation while the
    /// reveal, its pause or the song still runs is ignored.
    /// </summary>
    public override void Activate()
    {
        if (isRevealing)
            return;
        if (!isActivated)
        {
            StartCoroutine(BirdActivation());
        }
        else
        {
            StartCoroutine(BirdDeactivation());
        }
    }
    // Switching the object off stops a running reveal, so the next activation may start it again.
    void OnDisable()
    {
        isRevealing = false;
    }
    IEnumerator BirdActivation()
    {
        isRevealing = true;
        tk2dSprite sprite = GetComponent<tk2dSprite>();
        float fadeIn = 0f;
        while (fadeIn < 1f)
        {            
            fadeIn += Time.deltaTime;
            sprite.color = new Color(1, 1, 1, fadeIn);
            yield return null;
        }

        // A fixed two-second pause after the fade-in and before the song and opening animation.
        yield return new WaitForSeconds(2f);

        AudioSource.PlayClipAtPoint(birdSong, transform.position);

        tk2dSpriteAnimator animator = GetComponent<tk2dSpriteAnimator>();

        animator.Play("bird_Open");

        // Waits for the whole clip before switching to the idle animation.
        yield return new WaitForSeconds(birdSong.length);
        animator.Play("bird_Idle");
        isActivated = true;
        isRevealing = false;
    }
    IEnumerator BirdDeactivation()
    {
        tk2dSprite sprite = GetComponent<tk2dSprite>();
        float fadeOut = 1.0f;

        while (fadeOut > 0)
        {
            fadeOut -= Time.deltaTime;
            sprite.color = new Color(1, 1, 1, fadeOut);
            yield return null;
        }
        gameObject.SetActive(false);
    }

}
