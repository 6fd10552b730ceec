/*
 * Starts the object's tk2dSpriteAnimator playing when it wakes.
 */
using UnityEngine;

public class PlayAnimationOnAwake : MonoBehaviour {

  tk2dSpriteAnimator animator;

  void Awake () {
    animator = GetComponent<tk2dSpriteAnimator> ();
    animator.Play ();
  }

}
