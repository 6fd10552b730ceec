/*
 * Lets the player push or pull the parent object, which carries the CharacterController and the
 * wheel AudioSource, while standing in this child trigger. Update reads input and toggles the
 * PUSH_PULL state, slowing the player to a third of full speed. FixedUpdate applies gravity,
 * copies the player's horizontal velocity while attached, wobbles the object's rotation and moves
 * the controller. The two methods share the onRange and activated flags.
 */
using UnityEngine;

public class ForestPushableActivation : MonoBehaviour
{
    private CharacterController controller;
    private Vector3 velocity;
    public float gravity;
    float rotationValue;
    AudioSource pushRock;
    bool activated;
    bool isEnabled = true;
    bool onRange;
    float inputX;
    bool inputReturn, previousInputReturn;

    private void Awake()
    {
        velocity = Vector3.zero;
        controller = transform.parent.GetComponent<CharacterController>();
        pushRock = transform.parent.GetComponent<AudioSource>();
    }

    private void Update()
    {
        inputX = Input.GetAxis("Horizontal");

        if (onRange) {
            // Input is only read while in range, and previousInputReturn is only updated here, so
            // it keeps its last in-range value after the player leaves.
            inputReturn = Input.GetButtonDown("Activate") && PlayerMovement.controlsEnabled;

            if (isEnabled) {
                if (!activated) {
                    // Activate push/pull
                    if (inputReturn && !previousInputReturn
                        && (GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.STANDING
                        || GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.HIDING)) {
                        // Attaching needs a press not seen on the previous in-range frame, and the
                        // player must be standing or hiding.
                        GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.PUSH_PULL);
                        GameMaster.playerMovement.speed = GameMaster.playerMovement.fullSpeed/3;
                        activated = true;
                    }
                }
                else {
                    // Deactivate push/pull
                    if (inputReturn && GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.PUSH_PULL) {
                        GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.STANDING);
                        GameMaster.playerMovement.speed = GameMaster.playerMovement.fullSpeed;
                        activated = false;
                    }
                }
            }
            previousInputReturn = inputReturn;
        }
    }

    private void FixedUpdate()
    {
        if (controller.enabled) {
            // Gravity
            velocity.y -= gravity * Time.deltaTime;
            // Gravity only pulls down, so any upward velocity left over from the measured
            // displacement is dropped.
            if (velocity.y > 0) {
                velocity.y = 0;
            }

            // Moves with 1/3 speed
            if (activated) {
                // While the object moves, its rotation wobbles by a random step each fixed frame.
                // Within 3 degrees of upright the step is between -0.5 and 0.5 degrees. When
                // tilted between 3 and 180 degrees it is between -0.5 and 0, and otherwise between
                // 0 and 0.5, so the object drifts back toward upright.
                if (inputX != 0) {
                    // Wheel roll
                    if (transform.rotation.eulerAngles.z < 3 || transform.rotation.eulerAngles.z > 357)
                        transform.parent.RotateAround(
                        transform.parent.position,
                        Vector3.forward,
                        -0.5f + (Random.value * 1.0f));
                    else if (transform.rotation.eulerAngles.z < 180)
                        transform.parent.RotateAround(
                            transform.parent.position, 
                            Vector3.forward, 
                            -0.5f + (Random.value * 0.5f));
                    else 
                        transform.parent.RotateAround(
                            transform.parent.position,
                            Vector3.forward,
                            Random.value * 0.5f);

                    velocity.x = GameMaster.playerMovement.velocity.x;
                    // wheel noise
                    pushRock.volume = 1;
                    
                }
                else {
                    velocity.x = 0;
                    // no wheel noise
                    pushRock.volume = 0;
                }

                // Leaving the trigger while attached releases the player and restores full speed.
                if (GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.PUSH_PULL && !onRange) {
                    GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.STANDING);
                    GameMaster.playerMovement.speed = GameMaster.playerMovement.fullSpeed;
                    activated = false;
                }
            }

            // Can't move, but can roll.
            else {
                if (controller.isGrounded) {
                    velocity.x = 0;
                    pushRock.volume = 0;
                }
                else {
                    // Unattached and airborne, the object slides left at 3 units per second.
                    velocity.x = -3f;
                    pushRock.volume = 0;
                }
            }
            
            Vector3 previousPosition = transform.position;

            controller.Move(velocity * Time.deltaTime);

            // Do not let go of the z axis.
            transform.parent.position = new Vector3(transform.parent.position.x, transform.parent.position.y, 0);
            // compute velocity
            velocity = (transform.position - previousPosition) / (Time.deltaTime);
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        if (collider == GameMaster.player.GetComponent<Collider>()) {
            onRange = true;
        }
    }
    void OnTriggerExit(Collider collider)
    {
        if (collider == GameMaster.player.GetComponent<Collider>()) {
            onRange = false;
        }
    }
}
