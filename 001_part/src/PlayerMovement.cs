/*
 * Runs a side-view character on a CharacterController as a state machine keyed on PlayerState.
 * Update only copies held keys into input flags, and only while controlsEnabled is set.
 * FixedUpdate turns the flags and the state into a velocity, moves the controller and runs the
 * falling, landing, ledge and crouch checks. It then replaces velocity with the distance actually
 * travelled. Invoke timers and animation events end timed states, while SetState, ForceInput and
 * the push and ladder methods let other objects drive the player.
 */
using System.Collections;
using UnityEngine;

public class PlayerMovement : MonoBehaviour {
    /// <summary>
    /// Each state picks one velocity branch and one post-move branch in FixedUpdate; a state with
    /// neither, such as CLIMBING_LADDER_MID, keeps whatever velocity was measured in the previous
    /// step.
    /// </summary>
    public enum PlayerState {
        STANDING,
        TURNING,
        FALLING,
        LANDING,
        LANDING_HARD,
        CROUCHING,
        CLIMBING_LADDER_START,
        CLIMBING_LADDER,
        CLIMBING_LADDER_MID,
        CLIMBING_LEDGE,
        CLIMBING_LEDGE_MEDIUM,
        PUSH_START,
        PUSH_PULL,
        PUSH_END,
        HIDING,
        SINKING,
        CONTROL_LOCKED,
        CONTROL_LOCKED_CONTINUE,
        PLAYING_SONG,
        PLAYING_SONG_END,
        STATIC
    }

    ////////
    // VARIABLES

    // Components
    public PlayerState playerState, previousState;
    public CharacterController controller;

    // Input
    private bool inputLeft, inputRight, inputDown, inputUp;

    // Movement
    public static bool controlsEnabled;
    /// <summary>
    /// speed is the current horizontal cap and changes with crouching and pushing; fullSpeed is its
    /// inspector value, copied in Awake and used to restore it.
    /// </summary>
    public float speed, acceleration, gravity, fullSpeed, climbSpeed;
    public Vector3 velocity;

    // Movement checkers
    private Vector3 headPoint, kneePoint, leftHeightChecker, rightHeightChecker, leftCrouchChecker, rightCrouchChecker;
    private float fullHeight;

    ////////
    // METHODS

    private void Awake() {
        // Registers this player in GameMaster; if several instances wake, the last one to do so is
        // the one registered.
        GameMaster.player = gameObject;
        GameMaster.playerMovement = this;

        controller = GetComponent<CharacterController>();
        velocity = Vector3.zero;

        fullSpeed = speed;
        fullHeight = controller.height;

        controlsEnabled = true;
    }

    // Update is called once per frame
    private void Update() {
        // Set the intended direction of the player's movement
        if (controlsEnabled) {
            // When input targets something other than the game, the flags are cleared so the
            // player stops instead of acting on the last held keys.
            if (InputMaster.targetInput == InputMaster.TargetInput.GAME) {
                inputLeft = InputMaster.HoldKeyLeft;
                inputRight = InputMaster.HoldKeyRight;
                inputUp = InputMaster.HoldKeyUp;
                inputDown = InputMaster.HoldKeyDown;
            } else {
                inputLeft = false;
                inputRight = false;
                inputUp = false;
                inputDown = false;
            }
        }

        MovementDebug();
    }

    // FixedUpdate is called at a fixed interval
    void FixedUpdate() {
        // If static, don't do anything
        if (playerState == PlayerState.STATIC) {
            // STATIC skips the whole step, including the move and the velocity measurement, so
            // velocity stays as it was.
            return;
        }

        // Controls and control-related variables
        if (playerState == PlayerState.STANDING ||
            playerState == PlayerState.CROUCHING ||
            playerState == PlayerState.HIDING) {

            // Horizontal control only applies on the ground; in the air the measured velocity
            // carries over and only the air drag below changes it.
            if (controller.isGrounded) {

                // Pressing against the current motion brakes at double acceleration. Otherwise
                // velocity rises to speed without overshooting, or, above speed, drops by at most
                // one acceleration step and never past zero. Example with acceleration 10, speed 4
                // and a 0.02 s step: each step adds 0.2, and from 3.9 the Min gives 0.1, so
                // velocity lands exactly on 4.
                if (inputRight) {
                    if (velocity.x < 0f) {
                        velocity.x += acceleration * 2 * Time.deltaTime;
                    }
                    else if (velocity.x <= speed) {
                        velocity.x += Mathf.Min(acceleration * Time.deltaTime, speed - velocity.x);
                    }
                    else {
                        velocity.x -= Mathf.Min(acceleration * Time.deltaTime, velocity.x);
                    }

                } else if (inputLeft) {
                    if (velocity.x > 0f) {
                        velocity.x -= acceleration * 2 * Time.deltaTime;
                    }
                    else if (velocity.x >= -speed) {
                        velocity.x -= Mathf.Min(acceleration * Time.deltaTime, speed + velocity.x);
                    }
                    else {
                        velocity.x += Mathf.Min(acceleration * Time.deltaTime, -velocity.x);
                    }

                } else {
                    // With no input the player slows by one acceleration step and stops at zero
                    // rather than reversing.
                    if (velocity.x > 0f) {
                        velocity.x -= Mathf.Min(acceleration * Time.deltaTime, velocity.x);
                    }
                    else if (velocity.x < 0f) {
                        velocity.x += Mathf.Min(acceleration * Time.deltaTime, -velocity.x);
                    }
                }

                // Only turn if you are already moving, fixes glitchy push/pull behaviour
                if (GameMaster.playerAnimations.direction == PlayerAnimations.TurnDirection.RIGHT) {
                    if (velocity.x < 0f) {
                        GameMaster.playerAnimations.Turn(PlayerAnimations.TurnDirection.LEFT);
                        previousState = playerState;
                        playerState = PlayerState.TURNING;
                    }
                } else if (GameMaster.playerAnimations.direction == PlayerAnimations.TurnDirection.LEFT) {
                    if (velocity.x > 0f) {
                        GameMaster.playerAnimations.Turn(PlayerAnimations.TurnDirection.RIGHT);
                        previousState = playerState;
                        playerState = PlayerState.TURNING;
                    }
                }
            }

            // Gravity accumulates, but any upward velocity is cut to zero, so these states never
            // carry the player upward.
            velocity.y -= gravity * Time.deltaTime;

            if (velocity.y > 0f) {
                velocity.y = 0f;
            }

        } else if (playerState == PlayerState.TURNING) {
            // Horizontal motion stops while turning; the state returns to previousState once
            // PlayerAnimations reports the turn finished.
            velocity.x = 0f;

            velocity.y -= gravity * Time.deltaTime;

            if (velocity.y > 0f) {
                velocity.y = 0f;
            }

            if (!GameMaster.playerAnimations.turning) {
                playerState = previousState;
            }

        } else if (playerState == PlayerState.PUSH_PULL) {
            // Pushing or pulling uses a quarter of the acceleration, doubled when reversing, and
            // sheds excess above speed at an eighth; speed itself is a third of fullSpeed from
            // PushStart.
            if (inputRight) {
                if (velocity.x < 0f) {
                    velocity.x += acceleration/4 * Time.deltaTime*2;
                }
                else if (velocity.x <= speed) {
                    velocity.x += Mathf.Min(acceleration/4 * Time.deltaTime, speed - velocity.x);
                }
                else {
                    velocity.x -= Mathf.Min(acceleration/8 * Time.deltaTime, velocity.x);
                }
            } else if (inputLeft) {
                if (velocity.x > 0f) {
                    velocity.x -= acceleration/4 * Time.deltaTime*2;
                }
                else if (velocity.x >= -speed) {
                    velocity.x -= Mathf.Min(acceleration/4 * Time.deltaTime, speed + velocity.x);
                }
                else {
                    velocity.x += Mathf.Min(acceleration/8 * Time.deltaTime, -velocity.x);
                }
            } else {
                if (velocity.x > 0f) {
                    velocity.x -= Mathf.Min(acceleration/4 * Time.deltaTime, velocity.x);
                }
                else if (velocity.x < 0f) {
                    velocity.x += Mathf.Min(acceleration/4 * Time.deltaTime, -velocity.x);
                }
            }

            velocity.y -= gravity * Time.deltaTime;

            if (velocity.y > 0f) {
                velocity.y = 0f;
            }

        } else if (playerState == PlayerState.FALLING) {
            velocity.y -= gravity*Time.deltaTime;

            if (velocity.y > 0f) {
                velocity.y = 0f;
            }

        } else if (playerState == PlayerState.SINKING) {
            // Sinking sets horizontal speed directly with no acceleration, and replaces vertical
            // velocity each step instead of adding gravity, so the descent does not build up over
            // time.
            if (inputRight) {
                velocity.x = speed;
            } else if (inputLeft) {
                velocity.x = -speed;
            } else {
                velocity.x = 0;
            }

            velocity.y = -8f * Time.deltaTime;

        } else if (playerState == PlayerState.CLIMBING_LADDER_START) {
            velocity.x = 0;

        } else if (playerState == PlayerState.CLIMBING_LADDER) {
            velocity.x = 0;

            // Left or right on a ladder only updates lastDirection; the player does not move
            // sideways.
            if (inputRight) {
                GameMaster.playerAnimations.lastDirection = PlayerAnimations.TurnDirection.RIGHT;
            } else if (inputLeft) {
                GameMaster.playerAnimations.lastDirection = PlayerAnimations.TurnDirection.LEFT;
            }

            // A climb step sets vertical velocity and switches to CLIMBING_LADDER_MID, which has
            // no velocity branch, so the measured climb speed carries on until LadderRecover
            // returns the state to CLIMBING_LADDER.
            if (inputUp) {
                velocity.y = climbSpeed;
                playerState = PlayerState.CLIMBING_LADDER_MID;

            } else if (inputDown) {
                velocity.y = -climbSpeed;
                playerState = PlayerState.CLIMBING_LADDER_MID;

            } else {
                velocity.y = 0;
            }

        } else if (playerState == PlayerState.LANDING ||
            playerState == PlayerState.LANDING_HARD ||
            playerState == PlayerState.CLIMBING_LEDGE ||
            playerState == PlayerState.CLIMBING_LEDGE_MEDIUM ||
            playerState == PlayerState.PUSH_START ||
            playerState == PlayerState.PUSH_END ||
            playerState == PlayerState.CONTROL_LOCKED ||
            playerState == PlayerState.PLAYING_SONG ||
            playerState == PlayerState.PLAYING_SONG_END
            ) {

            velocity.x = 0;
            velocity.y -= gravity * Time.deltaTime;

            if (velocity.y > 0f) {
                velocity.y = 0f;
            }
        }

        // Slow down horizontal movement when in the air, falling
        if (playerState == PlayerState.STANDING ||
            playerState == PlayerState.FALLING) {

            // Air drag: off the ground and falling faster than 0.5 units per second, horizontal
            // speed decays toward zero by a quarter acceleration step.
            if (!controller.isGrounded && velocity.y < -0.5f) {
                if (velocity.x > 0f) {
                    velocity.x -= Mathf.Min(acceleration/4 * Time.deltaTime, velocity.x);
                } else if (velocity.x < 0f) {
                    velocity.x += Mathf.Min(acceleration/4 * Time.deltaTime, -velocity.x);
                }
            }
        }


        // Store the player's position before the movement to measure movement delta
        Vector3 lastPosition = transform.position;

        // Actually move the player
        controller.Move(velocity * Time.deltaTime);


        // States that require movement checks
        if (playerState == PlayerState.STANDING) {
            RaycastHit hit;

            // Calculate the movement helper variables
            kneePoint = new Vector3(transform.position.x, transform.position.y - controller.height/5*2, transform.position.z);
            // kneePoint, just above, is two fifths of the height below the centre, and headPoint
            // is at the top of the capsule; for height 2 these are 0.8 below and 1 above the
            // centre.
            headPoint = new Vector3(transform.position.x, transform.position.y + controller.height/2, transform.position.z);

            // leftHeightChecker sits radius plus 0.4 on the +x side at head height and
            // rightHeightChecker the same distance on the -x side; the ledge checks cast down from
            // them.
            leftHeightChecker = new Vector3(transform.position.x + (controller.radius + 0.4f), transform.position.y + controller.height/2, transform.position.z);
            rightHeightChecker = new Vector3(transform.position.x - (controller.radius + 0.4f), transform.position.y + controller.height/2, transform.position.z);


            // Falling
            if (!controller.isGrounded && velocity.y < -4) {
                // Falling only starts off the ground while moving down faster than 4 units per
                // second; a brief loss of ground contact at lower speeds keeps the player
                // standing.
                playerState = PlayerState.FALLING;

            // Ledge grabs
            } else if (velocity.x < 0f) {
                // Moving left: a clear head ray means the obstacle is lower than the head and
                // leads to the ledge check, while a blocked head ray leads to the crouch check
                // below.
                if (!Physics.Raycast(headPoint, Vector3.left, out hit, controller.radius + 0.2f)) {
                    // Raycast from kneepoint instead of center of character so that the ledge can be very low/small and not allow the player to grab it
                    if (Physics.Raycast(kneePoint, Vector3.left, out hit, controller.radius + 0.2f)) {
                        // Makes the player grab a door ledge if he is not next to a wall
                        if (!Physics.Raycast(transform.position, Vector3.left, controller.radius + 0.5f)) {

                            // Ledge grabs don't happen if there is something directly above the spot where the player grabs  the ledge (to prevent sort of bugs and passing through objects)
                            if (!Physics.Raycast(leftHeightChecker, Vector3.down, out hit, controller.height/2)) {
                                // The unlimited ray from rightHeightChecker, on the -x side the
                                // player moves toward, finds the top surface that the snap uses.
                                Physics.Raycast(rightHeightChecker, Vector3.down, out hit);

                                // The drop from the player's centre to that surface picks the
                                // climb: more than 0.3 is CLIMBING_LEDGE, recovering after 1.2 s,
                                // otherwise the medium climb with 2.4 s. Example: centre at y 1.0
                                // and surface at 0.5 gives 0.5, a CLIMBING_LEDGE.
                                if (transform.position.y - hit.point.y > 0.3f) {
                                    playerState = PlayerState.CLIMBING_LEDGE;
                                    Invoke("Recover", 1.2f);
                                } else {
                                    playerState = PlayerState.CLIMBING_LEDGE_MEDIUM;
                                    Invoke("Recover", 2.4f);
                                }

                                // The snap after this puts the capsule bottom 0.02 above the
                                // surface and 0.1 back toward the side the player came from; that
                                // jump is counted in the velocity measured at the end of the step.
                                GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraControl>().SetCameraSmooth();

                                // Snap to the ledge
                                transform.position = new Vector3(hit.point.x + 0.1f, hit.point.y + controller.height/2 + 0.02f, hit.point.z);
                            }
                        }
                    }
                } else {
                    // A blocked head ray with clear space at the centre out to radius plus 1 means
                    // only a low overhang lies ahead, so the player crouches.
                    if (!Physics.Raycast(transform.position, Vector3.left, out hit, controller.radius+1)) {
                        playerState = PlayerState.CROUCHING;
                        speed = fullSpeed/2;

                        // Halving the height and moving the centre down by half the new height
                        // keeps the feet in place. Example: fullHeight 2 gives height 1 and centre
                        // -0.5, so the bottom stays at -1 relative to the transform.
                        controller.height = fullHeight/2;
                        controller.center = new Vector3(0,-controller.height/2,0);
                    }
                }

            } else if (velocity.x > 0f) {
                // Mirror of the left case for rightward motion; here the downward clearance ray
                // comes from rightHeightChecker and the surface ray from leftHeightChecker, the
                // side being moved toward.
                if (!Physics.Raycast(headPoint, Vector3.right, out hit, controller.radius + 0.2f)) {
                    // Raycast from kneepoint instead of center of character so that the ledge can be very low/small and not allow the player to grab it
                    if (Physics.Raycast(kneePoint, Vector3.right, out hit, controller.radius + 0.2f)) {
                        // Makes the player grab a door ledge if he is not next to a wall
                        if (!Physics.Raycast(transform.position, Vector3.right, controller.radius + 0.5f)) {

                            // Ledge grabs don't happen if there is something directly above the spot where the player grabs  the ledge (to prevent sort of bugs and passing through objects)
                            if (!Physics.Raycast(rightHeightChecker, Vector3.down, out hit, controller.height/2)) {
                                Physics.Raycast(leftHeightChecker, Vector3.down, out hit);

                                if (transform.position.y - hit.point.y > 0.3f) {
                                    playerState = PlayerState.CLIMBING_LEDGE;
                                    Invoke("Recover", 1.2f);
                                } else {
                                    playerState = PlayerState.CLIMBING_LEDGE_MEDIUM;
                                    Invoke("Recover", 2.4f);
                                }

                                GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraControl>().SetCameraSmooth();

                                // Snap to the ledge
                                transform.position = new Vector3(hit.point.x - 0.1f, hit.point.y + controller.height/2 + 0.02f, hit.point.z);
                            }
                        }
                    }
                }
                else {
                    if (!Physics.Raycast(transform.position, Vector3.right, out hit, controller.radius+1)) {
                        playerState = PlayerState.CROUCHING;
                        speed = fullSpeed/2;

                        controller.height = fullHeight/2;
                        controller.center = new Vector3(0,-controller.height/2,0);
                    }
                }
            }

            // Lock movement to the 2D plane
            transform.position = new Vector3(transform.position.x, transform.position.y, 0);


        } else if (playerState == PlayerState.FALLING) {
            // Landing
            if (controller.isGrounded) {
                // velocity.y here is the vertical speed measured over the previous step. Below -5
                // is a hard landing with a rumble whose strength is that speed over 15, clamped to
                // 0..1, so landing at -9 gives 0.6.
                if (velocity.y < -5) {
                    playerState = PlayerState.LANDING_HARD;
                    Invoke("Recover", 1);

                    InputMaster.CtrlVibrate(Mathf.Clamp(velocity.y*-1/15, 0, 1), 0.1f);
                }
                else if (velocity.y < -3) {
                    playerState = PlayerState.LANDING;
                    Invoke("Recover", 1);
                } else {
                    playerState = PlayerState.STANDING;
                }
            }

            // Lock movement to the 2D plane
            transform.position = new Vector3(transform.position.x, transform.position.y, 0);


        } else if (playerState == PlayerState.CROUCHING) {
            // The crouch checkers sit radius plus 0.2 to each side at the centre; both upward
            // rays, as long as the crouched height, must be clear before the player stands up
            // again.
            leftCrouchChecker = new Vector3(transform.position.x - (controller.radius + 0.2f), transform.position.y, transform.position.z);
            rightCrouchChecker = new Vector3(transform.position.x + (controller.radius + 0.2f), transform.position.y, transform.position.z);

            if (!Physics.Raycast(leftCrouchChecker, Vector3.up, controller.height) &&
                !Physics.Raycast(rightCrouchChecker, Vector3.up, controller.height)) {
                playerState = PlayerState.STANDING;
                speed = fullSpeed;

                controller.height = fullHeight;
                controller.center = new Vector3(0,0,0);
            }

            // Lock movement to the 2D plane
            transform.position = new Vector3(transform.position.x, transform.position.y, 0);


        } else if (playerState == PlayerState.CLIMBING_LADDER_START ||
            playerState == PlayerState.CLIMBING_LADDER ||
            playerState == PlayerState.CLIMBING_LADDER_MID ||
            playerState == PlayerState.CONTROL_LOCKED_CONTINUE
            ) {

            // Nothing happens here but that's not a bad thing

        } else {
            // Lock movement to the 2D plane
            transform.position = new Vector3(transform.position.x, transform.position.y, 0);
        }

        // Calculate the actual velocity using the actual distance travelled between frames
        velocity = (transform.position - lastPosition)/Time.deltaTime;
    }

    /// <summary>
    /// Maps the supported state names to SetState(PlayerState); any other name logs an error and
    /// changes nothing.
    /// </summary>
    public void SetState(string newState) {
        if (newState == "Standing") {
            SetState(PlayerState.STANDING);
        } else if (newState == "Locked") {
            SetState(PlayerState.CONTROL_LOCKED);
        } else if (newState == "Playing") {
            SetState(PlayerState.PLAYING_SONG);
        } else if (newState == "Hiding") {
            SetState(PlayerState.HIDING);
        } else if (newState == "SongEnd") {
            SetState(PlayerState.PLAYING_SONG_END);
        } else {
            Debug.LogError("Player state doesn't exist or is not supported.");
        }
    }

    /// <summary>
    /// CONTROL_LOCKED and CONTROL_LOCKED_CONTINUE only disable controls and leave playerState
    /// unchanged. The first also clears the inputs, while the second keeps forced inputs acting.
    /// Every other state re-enables controls, and PLAYING_SONG_END also schedules Recover after 2
    /// seconds.
    /// </summary>
    public void SetState(PlayerState newState) {
        if (newState == PlayerState.CONTROL_LOCKED) {
            inputLeft = false;
            inputRight = false;
            inputUp = false;
            inputDown = false;
            controlsEnabled = false;
            return;

        } else if (newState == PlayerState.CONTROL_LOCKED_CONTINUE) {
            controlsEnabled = false;
            return;

        } else if (newState == PlayerState.PLAYING_SONG) {
            controlsEnabled = true;
            playerState = newState;
            return;

        } else if (newState == PlayerState.PLAYING_SONG_END) {
            controlsEnabled = true;

            playerState = newState;
            Invoke("Recover", 2);
            return;
        }

        controlsEnabled = true;
        playerState = newState;
    }

    /// <summary>
    /// Disabling controls stops Update from overwriting these flags, so they drive FixedUpdate
    /// until SetState is called with a state that re-enables controls.
    /// </summary>
    public void ForceInput(bool left, bool right, bool up, bool down) {
        controlsEnabled = false;

        inputLeft = left;
        inputRight = right;
        inputUp = up;
        inputDown = down;
    }

    // Animation events
    void Recover() {
        // Called by Invoke timers and animation events; it sets STANDING whatever the current
        // state is, so a pending timer also ends any state entered after it was scheduled.
        playerState = PlayerState.STANDING;
    }

    public void LadderRecover() {
        if (playerState == PlayerState.CLIMBING_LADDER_MID || playerState == PlayerState.CLIMBING_LADDER_START) {
            playerState = PlayerState.CLIMBING_LADDER;
        }
    }

    // Methods confirming theactions themselves
    public void PushStart(Vector3 pushablePosition) {
        // Sets speed on the PlayerMovement registered in GameMaster to a third of fullSpeed until
        // PushEnd restores it.
        GameMaster.playerMovement.speed = GameMaster.playerMovement.fullSpeed / 3;

        RaycastHit hit;

        // The ray starts one unit from the pushable on the player's side and looks down at most
        // one controller height for the floor to stand on; pushDelta records which side the object
        // is on.
        if (pushablePosition.x > transform.position.x) {
            Physics.Raycast(new Vector3(pushablePosition.x - 1, transform.position.y, transform.position.z), Vector3.down, out hit, controller.height);
            GameMaster.playerAnimations.pushDelta = 1;

        } else {
            Physics.Raycast(new Vector3(pushablePosition.x + 1, transform.position.y, transform.position.z), Vector3.down, out hit, controller.height);
            GameMaster.playerAnimations.pushDelta = -1;
        }

        // Over one second the player slides to stand on that floor point, capsule bottom 0.035
        // above it.
        MoveTowards(new Vector3(hit.point.x, hit.point.y + controller.height/2 + 0.035f, hit.point.z), 1);

        // Turns collision between layers 12 and 13 on for the push; PushEnd turns it off again.
        Physics.IgnoreLayerCollision(12, 13, false);
        playerState = PlayerState.PUSH_START;
        Invoke("PushStartDone", 1);
    }

    void PushStartDone() {
        playerState = PlayerState.PUSH_PULL;
    }

    public void PushEnd() {
        speed = fullSpeed;

        Physics.IgnoreLayerCollision(12, 13, true);
        playerState = PlayerState.PUSH_END;

        Invoke("Recover", 1);
    }


    public void ClimbLadder(Vector3 newPosition) {
        GameMaster.playerAnimations.Turn(PlayerAnimations.TurnDirection.FRONT);

        // CLIMBING_LADDER_START holds the player while MoveTowards aligns them with newPosition
        // over 0.3 s; LadderRecover then allows climbing.
        playerState = PlayerState.CLIMBING_LADDER_START;
        MoveTowards(newPosition, 0.3f);
    }

    public void LeaveLadder(Vector3 newPosition) {
        GameMaster.playerAnimations.Turn(PlayerAnimations.TurnDirection.LAST_DIRECTION);

        // The turn ends in STANDING, not in the state an earlier turn started from.
        previousState = PlayerState.STANDING;
        // SetState also re-enables controls; the 0.01 s move finishes in a single frame whenever
        // the frame time is at least 0.01 s.
        SetState(PlayerState.TURNING);
        MoveTowards(newPosition, 0.01f);
    }

    private void MoveTowards(Vector3 newPosition, float duration) {
        StartCoroutine(MoveTowardsCR(newPosition, duration));
    }
    
    private IEnumerator MoveTowardsCR(Vector3 newPosition, float duration) {
        velocity.x = 0;
        velocity.y = 0;

        Vector3 currentPosition = transform.position;
        float progress = 0;

        while (progress < 1) {
            // Progress is clamped so the last step lands exactly on newPosition. Example: duration
            // 0.3 at 0.1 s per frame reaches 1 after three frames.
            progress += Mathf.Min(Time.deltaTime / duration, 1-progress);
            transform.position = Vector3.Lerp(currentPosition, newPosition, progress);

            yield return null;
        }
    }

    // Debug method
    void MovementDebug() {
        Debug.DrawRay(kneePoint, Vector3.left * (controller.radius + 0.2f), Color.white);
        Debug.DrawRay(kneePoint, Vector3.right * (controller.radius + 0.2f), Color.white);

        Debug.DrawRay(headPoint, Vector3.left * (controller.radius + 0.2f), Color.white);
        Debug.DrawRay(headPoint, Vector3.right * (controller.radius + 0.2f), Color.white);

        Debug.DrawRay(transform.position, Vector3.left * (controller.radius + 0.5f), Color.white);
        Debug.DrawRay(transform.position, Vector3.right * (controller.radius + 0.5f), Color.white);

        Debug.DrawRay(leftHeightChecker, Vector3.down * (controller.height), Color.green);
        Debug.DrawRay(rightHeightChecker, Vector3.down * (controller.height), Color.green);

        Debug.DrawRay(leftCrouchChecker, Vector3.up * (controller.height*2), Color.red);
        Debug.DrawRay(rightCrouchChecker, Vector3.up * (controller.height*2), Color.red);
    }


    public Vector3 GetVelocity() {
        return velocity;
    }
}
