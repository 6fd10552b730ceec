/*
 * Activate plays the bird song at this position and the "bird_Open" animation, then switches to
 * "bird_Idle" once the clip's length has passed.
 */
using UnityEngine;
using System.Collections;

public class TotemBirdActivation : Activable
{
    public AudioClip birdSong;
    
    public override void Activate()
    {
        StartCoroutine(BirdActivation());
    }

    IEnumerator BirdActivation()
    {
        AudioSource.PlayClipAtPoint(birdSong, transform.position);

        tk2dSpriteAnimator animator = GetComponent<tk2dSpriteAnimator>();

        animator.Play("bird_Open");

        yield return new WaitForSeconds(birdSong.length);

        animator.Play("bird_Idle");
    }
}
