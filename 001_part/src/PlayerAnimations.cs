/*
 * Turns the player's movement state and velocity, read from GameMaster.playerMovement, into
 * Animator parameters every frame, and registers itself as GameMaster.playerAnimations. Scripted
 * one-shot animations go through Animate, which pulses the integer PlaySpecialAnimation. While
 * Animate runs, it blocks the idle animations that PlayRandomAnimation keeps scheduling for itself
 * with Invoke. Turn rotates the model in a coroutine whose turning flag ignores new turns during
 * the first half. Footstep, crouch, landing and ladder sounds come from named clip groups that
 * ChangeFootstepGroup switches between. ToggleInstrument shows or hides the instrument object that
 * PlayerInstrument registers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerAnimations : MonoBehaviour
{
    /// 	**************************************************	VARIABLES FOR EDITION	**************************************************	///

    public enum TurnDirection
    {
        LEFT,
        RIGHT,
        FRONT,
        LAST_DIRECTION
    }

    /// <summary>
    /// Facing the model is turning to or holds. lastDirection keeps the facing before the latest
    /// turn, which Turn(LAST_DIRECTION) returns to.
    /// </summary>
    public TurnDirection direction;
    public TurnDirection lastDirection;
    /// <summary>
    /// Progress per second in TurnCoroutine; a full turn takes 1/turnRate seconds, e.g. 0.5 s at 2.
    /// </summary>
    public float turnRate;
    /// <summary>
    /// Multiplies horizontal velocity to give the PushX target.
    /// </summary>
    public int pushDelta;
    float pushX;
    /// <summary>
    /// True only during the first half of a turn; while set, new turn requests are dropped.
    /// </summary>
    public bool turning;

    Animator animator;
    public bool playingSong;
    /// <summary>
    /// Cleared while an Animate coroutine runs so PlayRandomAnimation skips its idle animation.
    /// </summary>
    public bool randomAnimationsAllowed = true;
    /// <summary>
    /// Added to the player's position for every one-shot footstep, crouch, landing and ladder
    /// sound.
    /// </summary>
    Vector3 footStepOffset = new Vector3(0f, 0f, -4f);

    public float minRandomAnimationTime;
    public float maxRandomAnimationTime;
    /// <summary>
    /// PlayRandomAnimation picks a value from 1 through this count inclusive.
    /// </summary>
    public int numRandomAnimations;

    [System.Serializable]
    public class FootstepGroup
    {
        public string name;
        public AudioClip[] footsteps;
    }
    public FootstepGroup[] footstepGroups;
    public FootstepGroup[] crouchFootsteps;
    public FootstepGroup[] fallFootsteps;
    public FootstepGroup ladderGroup;
    FootstepGroup currentFootsteps;
    FootstepGroup currentCrouch;
    FootstepGroup currentFall;
    public GameObject instrumentObject;

    /// 	**************************************************	FUNCTIONS	**************************************************	///

    void Awake()
    {
        /* Declare as singleton */
        GameMaster.playerAnimations = this;

        /* Varius declarations */
        lastDirection = direction;
        turning = false;
        // Found on a child, so every parameter set below belongs to the child's Animator
        // controller.
        animator = GetComponentInChildren<Animator>();
        // Index 0 of each list is the default group, so footstepGroups, crouchFootsteps and
        // fallFootsteps each need at least one entry.
        currentFootsteps = footstepGroups[0];
        currentCrouch = crouchFootsteps[0];
        currentFall = fallFootsteps[0];

        /* Random animation setup */
        Invoke("PlayRandomAnimation", Random.Range(minRandomAnimationTime, maxRandomAnimationTime));
    }

    /// <summary>
    /// The fixed Lerp factors below are applied per rendered frame, so the easing time depends on
    /// frame rate.
    /// </summary>
    void Update()
    {
        /******** Walking **********/
        if (GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.PUSH_PULL)
        {
            // PushX eases toward velocity.x * pushDelta while XVelocity is forced to 0. In
            // PUSH_END neither branch runs, so both values hold.
            animator.SetFloat("PushX", Mathf.Lerp(animator.GetFloat("PushX"), GameMaster.playerMovement.velocity.x * pushDelta, 0.05f));
            animator.SetFloat("XVelocity", 0f);
        } 
        else if(GameMaster.playerMovement.playerState != PlayerMovement.PlayerState.PUSH_END)
        {
            animator.SetFloat("XVelocity", Mathf.Lerp(animator.GetFloat("XVelocity"), GameMaster.playerMovement.velocity.x, 0.1f));
            animator.SetFloat("PushX", 0f);
        }
        animator.SetFloat("YVelocity", GameMaster.playerMovement.velocity.y);


        /******** Crouching **********/
        if(GameMaster.playerMovement.playerState != PlayerMovement.PlayerState.TURNING)
        {
            // Skipped while TURNING so Crouching keeps its value through a turn.
            animator.SetBool("Crouching", GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.CROUCHING);
        }
        // True for PUSH_START as well as PUSH_PULL.
        animator.SetBool("PushPull", GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.PUSH_PULL || GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.PUSH_START);

        /******** Air **********/
        animator.SetBool("Falling", GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.FALLING);
        animator.SetBool("Landing", GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.LANDING);
        animator.SetBool("LandingHard", GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.LANDING_HARD);
        animator.SetBool("ClimbingLedge", GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.CLIMBING_LEDGE);
        animator.SetBool("ClimbingLedgeMedium", GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.CLIMBING_LEDGE_MEDIUM);

        /******** Ladder **********/
        if (GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.CLIMBING_LADDER || GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.CLIMBING_LADDER_START || GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.CLIMBING_LADDER_MID)
        {
            animator.SetBool("Climbing", true);

            // speed is Animator-wide. START and MID play normally, plain CLIMBING_LADDER freezes
            // the Animator, and any non-ladder state restores speed 1.
            if (GameMaster.playerMovement.playerState != PlayerMovement.PlayerState.CLIMBING_LADDER)
            {
                animator.speed = 1f;
            }
            else
            {
                animator.speed = 0f;
            }
        }
        else
        {
            animator.SetBool("Climbing", false);
            animator.speed = 1f;
        }

        /******** Play Songs **********/
        animator.SetBool("PlayingSongReady", GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.PLAYING_SONG);

        /******** Sombra **********/
        animator.SetBool("Hiding", ShadowEventMaster.isHiding);
    }
    

    /// <summary>
    /// duration matters only to the variants that wait between a start signal and an end signal.
    /// </summary>
    public void Animate(string animationName, float duration)
    {
        StartCoroutine(AnimateCoroutine(animationName, duration));
    }

    IEnumerator AnimateCoroutine(string animationName, float duration)
    {
        // Idle animations stay blocked for the whole coroutine and are re-enabled at the end,
        // unknown names included.
        randomAnimationsAllowed = false;
        /* Control what animations are going to be played */
        if (animationName == "FailingHard")
        {
            // Pattern: set the code for 0.1 s, then set 0 so the transition fires once. After
            // duration, -1 for 0.1 s signals the end. Rising, Looking, FailingStanding,
            // GiveInstrument and GetInstrument have the same shape.
            animator.SetInteger("PlaySpecialAnimation", 1);

            yield return new WaitForSeconds(0.1f);
            animator.SetInteger("PlaySpecialAnimation", 0);
            yield return new WaitForSeconds(duration);

            animator.SetInteger("PlaySpecialAnimation", -1);
            yield return new WaitForSeconds(0.1f);
            animator.SetInteger("PlaySpecialAnimation", 0);
        }
        else if (animationName == "PlayingSongReady")
        {
            // Holds 2 for the whole duration instead of pulsing, then sends 3 for 0.1 s before
            // clearing.
            animator.SetInteger("PlaySpecialAnimation", 2);

            yield return new WaitForSeconds(duration);
            animator.SetInteger("PlaySpecialAnimation", 3);

            yield return new WaitForSeconds(0.1f);
            animator.SetInteger("PlaySpecialAnimation", 0);
        }
        else if (animationName == "PlayingSong")
        {
            // Uses the PlayingSong bool instead of the integer, held true for duration.
            animator.SetBool("PlayingSong", true);
            yield return new WaitForSeconds(duration);
            animator.SetBool("PlayingSong", false);
        }
        else if (animationName == "Rising")
        {
            animator.SetInteger("PlaySpecialAnimation", 4);
            yield return new WaitForSeconds(0.1f);
            animator.SetInteger("PlaySpecialAnimation", 0);
            yield return new WaitForSeconds(duration);
            animator.SetInteger("PlaySpecialAnimation", -1);
            yield return new WaitForSeconds(0.1f);
            animator.SetInteger("PlaySpecialAnimation", 0);
        }
        else if (animationName == "Sitting")
        {
            // Sitting, Writing, Fear, Waters, Faint, Sink, FailingHard2, Gaiola01 and Gaiola02
            // only pulse their code for 0.1 s; duration is ignored.
            animator.SetInteger("PlaySpecialAnimation", 5);
            yield return new WaitForSeconds(0.1f);
            animator.SetInteger("PlaySpecialAnimation", 0);
        }
        else if (animationName == "Writing")
        {
            animator.SetInteger("PlaySpecialAnimation", 6);
            yield return new WaitForSeconds(0.1f);
            animator.SetInteger("PlaySpecialAnimation", 0);
        }
        else if (animationName == "Fear")
        {
            animator.SetInteger("PlaySpecialAnimation", 7);
            yield return new WaitForSeconds(0.1f);
            animator.SetInteger("PlaySpecialAnimation", 0);
        }
        else if (animationName == "Waters")
        {
            animator.SetInteger("PlaySpecialAnimation", 8);
            yield return new WaitForSeconds(0.1f);
            animator.SetInteger("PlaySpecialAnimation", 0);
        }
        else if (animationName == "Faint")
        {
            animator.SetInteger("PlaySpecialAnimation", 9);
            yield return new WaitForSeconds(0.1f);
            animator.SetInteger("PlaySpecialAnimation", 0);
        }
        else if (animationName == "Sink")
        {
            animator.SetInteger("PlaySpecialAnimation", 10);
            yield return new WaitForSeconds(0.1f);
            animator.SetInteger("PlaySpecialAnimation", 0);
        }
        else if (animationName == "FailingHard2")
        {
            animator.SetInteger("PlaySpecialAnimation", 11);
            yield return new WaitForSeconds(0.1f);
            animator.SetInteger("PlaySpecialAnimation", 0);
        }
        else if (animationName == "Looking")
        {
            animator.SetInteger("PlaySpecialAnimation", 12);
            yield return new WaitForSeconds(0.1f);
            animator.SetInteger("PlaySpecialAnimation", 0);
            yield return new WaitForSeconds(duration);
            animator.SetInteger("PlaySpecialAnimation", -1);
            yield return new WaitForSeconds(0.1f);
            animator.SetInteger("PlaySpecialAnimation", 0);
        }
        else if (animationName == "FailingStanding")
        {
            animator.SetInteger("PlaySpecialAnimation", 13);
            yield return new WaitForSeconds(0.1f);
            animator.SetInteger("PlaySpecialAnimation", 0);
            yield return new WaitForSeconds(duration);
            animator.SetInteger("PlaySpecialAnimation", -1);
            yield return new WaitForSeconds(0.1f);
            animator.SetInteger("PlaySpecialAnimation", 0);
        }
        else if (animationName == "Gaiola01")
        {
            animator.SetInteger("PlaySpecialAnimation", 14);
            yield return new WaitForSeconds(0.1f);
            animator.SetInteger("PlaySpecialAnimation", 0);
        }
        else if (animationName == "Gaiola02")
        {
            animator.SetInteger("PlaySpecialAnimation", 15);
            yield return new WaitForSeconds(0.1f);
            animator.SetInteger("PlaySpecialAnimation", 0);
        }
        else if (animationName == "GiveInstrument")
        {
            animator.SetInteger("PlaySpecialAnimation", 16);
            yield return new WaitForSeconds(0.1f);
            animator.SetInteger("PlaySpecialAnimation", 0);

            yield return new WaitForSeconds(duration);
            animator.SetInteger("PlaySpecialAnimation", -1);
            yield return new WaitForSeconds(0.1f);
            animator.SetInteger("PlaySpecialAnimation", 0);
        }
        else if (animationName == "GetInstrument")
        {
            animator.SetInteger("PlaySpecialAnimation", 17);
            yield return new WaitForSeconds(0.1f);
            animator.SetInteger("PlaySpecialAnimation", 0);

            yield return new WaitForSeconds(duration);
            animator.SetInteger("PlaySpecialAnimation", -1);
            yield return new WaitForSeconds(0.1f);
            animator.SetInteger("PlaySpecialAnimation", 0);

        }
        else
        {
            // Unknown names log an error, and the coroutine ends in the same frame.
            Debug.LogError("Animation " + animationName + " isn't supported or implemented.");
        }
        randomAnimationsAllowed = true;

    }

    public void Turn(TurnDirection newDirection)
    {
        // LAST_DIRECTION resolves to the facing held before the latest turn started.
        if (newDirection == TurnDirection.LAST_DIRECTION)
        {
			StartCoroutine(TurnCoroutine(lastDirection));
		}
        else
        {
			StartCoroutine(TurnCoroutine(newDirection));
		}
    }

    IEnumerator TurnCoroutine(TurnDirection newDirection)
    {
        // During the first half of another turn this call does nothing; the request is dropped,
        // not queued.
        if (!turning)
        {
            turning = true;
            // Stored before direction changes, so the next LAST_DIRECTION turn goes back here.
            lastDirection = direction;
            direction = newDirection;
            float progress = 0f;
            Quaternion currentRotation = transform.rotation;
            Quaternion targetRotation = currentRotation;
            // Yaw is 270 for RIGHT, 90 for LEFT and 180 for any other value; pitch and roll are
            // kept.
            if (direction == TurnDirection.RIGHT)
            {
                targetRotation.eulerAngles = new Vector3(currentRotation.eulerAngles.x, 270, currentRotation.eulerAngles.z);
            }
            else if (direction == TurnDirection.LEFT)
            {
                targetRotation.eulerAngles = new Vector3(currentRotation.eulerAngles.x, 90, currentRotation.eulerAngles.z);
            }
            else
            {
                targetRotation.eulerAngles = new Vector3(currentRotation.eulerAngles.x, 180, currentRotation.eulerAngles.z);
            }
            // Example: turnRate 2 adds 2 per second, so this half lasts about 0.25 s.
            while (progress < 0.5f)
            {
                progress += Time.deltaTime * turnRate;
                transform.rotation = Quaternion.Lerp(currentRotation, targetRotation, progress);
                yield return null;
            }
            // Cleared halfway so a new turn can start. This loop then finishes the rotation unless
            // a newer turn changes direction, which ends it.
            turning = false;
            while (progress < 1f)
            {
                progress += Time.deltaTime * turnRate;
                // Quaternion.Lerp clamps progress at 1, so an overshoot still lands exactly on the
                // target.
                transform.rotation = Quaternion.Lerp(currentRotation, targetRotation, progress);
                yield return null;
                if(direction != newDirection)
                {
                    break;
                }
            }
        }
        else
        {
            yield return null;
        }
    }

    void PlayRandomAnimation()
    {
        // Idle animations play only when the player is standing and has control and no special
        // animation runs; the next attempt is queued either way.
        if (GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.STANDING && PlayerMovement.controlsEnabled && randomAnimationsAllowed)
        {
            // Integer Random.Range excludes its max, so the +1 makes numRandomAnimations
            // reachable; 3 gives 1, 2 or 3.
            int chosenAnimation = Random.Range(1, numRandomAnimations + 1);
            animator.SetInteger("PlayRandomAnimation", chosenAnimation);
            // Resetting to 0 after 0.1 s makes the parameter act as a one-shot trigger.
            Invoke("ResetRandomAnimation", 0.1f);
        }

        Invoke("PlayRandomAnimation", Random.Range(minRandomAnimationTime, maxRandomAnimationTime));
    }
    void ResetRandomAnimation()
    {
        animator.SetInteger("PlayRandomAnimation", 0);
    }

    public void ChangeFootstepGroup(string newGroupName)
    {
        bool foundGroup = false;
        bool foundCrouch = false;
        bool foundFall = false;
        // Each list is searched separately for the same name, and the first match wins. A list
        // without that name keeps its current group and logs its own error.
        foreach (FootstepGroup footstepGroup in footstepGroups)
        {
            if (footstepGroup.name == newGroupName)
            {
                currentFootsteps = footstepGroup;
                foundGroup = true;
                break;
            }
        }
        foreach (FootstepGroup crouchGroup in crouchFootsteps)
        {
            if (crouchGroup.name == newGroupName)
            {
                currentCrouch = crouchGroup;
                foundCrouch = true;
                break;
            }
        }
        foreach (FootstepGroup fallGroup in fallFootsteps)
        {
            if (fallGroup.name == newGroupName)
            {
                currentFall = fallGroup;
                foundFall = true;
                break;
            }
        }

        if (!foundGroup)
        {
            Debug.LogError("Footstep group " + newGroupName + " does not exist.");
        }
        if (!foundCrouch)
        {
            Debug.LogError("Crouch group " + newGroupName + " does not exist.");
        }
        if(!foundFall)
        {
            Debug.LogError("Land group " + newGroupName + " does not exist.");
        }
    }


    public void PlayFootstep()
    {
        // Steps only sound when horizontal speed is above 0.1 in either direction.
        if (GameMaster.playerMovement.velocity.x > 0.1f || GameMaster.playerMovement.velocity.x < -0.1f)
        {
            if (currentFootsteps.footsteps.Length != 0)
            {
                // PlayClipAtPoint plays the clip on a temporary audio source at the offset
                // position, which is destroyed when the clip ends.
                AudioSource.PlayClipAtPoint(currentFootsteps.footsteps[Random.Range(0, currentFootsteps.footsteps.Length)], transform.position + footStepOffset);
            }
        }
    }

    public void PlayCrouch()
    {
        if (GameMaster.playerMovement.velocity.x > 0.1f || GameMaster.playerMovement.velocity.x < -0.1f)
        {
            if (currentCrouch.footsteps.Length != 0)
            {
                AudioSource.PlayClipAtPoint(currentCrouch.footsteps[Random.Range(0, currentCrouch.footsteps.Length)], transform.position + footStepOffset);
            }
        }
    }

    public void PlayLand()
    {
        // Landing plays regardless of velocity; an empty clip list stays silent.
        if (currentFall.footsteps.Length != 0)
        {
            AudioSource.PlayClipAtPoint(currentFall.footsteps[Random.Range(0, currentFall.footsteps.Length)], transform.position + footStepOffset);
        }
    }

    public void PlayLadder(int stop)
    {
        if (ladderGroup.footsteps.Length != 0)
        {
            AudioSource.PlayClipAtPoint(ladderGroup.footsteps[Random.Range(0, ladderGroup.footsteps.Length)], transform.position + footStepOffset);
        }
        // A stop value of 1 calls playerMovement.LadderRecover after the sound; any other value
        // only plays it.
        if(stop == 1)
        {
            GameMaster.playerMovement.LadderRecover();
        }
    }

    public void ToggleInstrument()
    {
        // Flips the active state. PlayerInstrument deactivates the object in its Start, so the
        // first call shows it.
        instrumentObject.SetActive(!instrumentObject.activeSelf);
    }
}
