/*
 * Lets the player pull a rock right, and swaps which of two cutscene objects is active as it
 * crosses its goals. wasUsed switches between two goals. When it is false, moving the rock more
 * than 0.4 units right of its start activates cutscene1. When it is true, bringing it back left of
 * its start activates cutscene2 and sets the first goal again. Update grabs and releases on the
 * activate key, and FixedUpdate drags the parent with the player and checks the goal. Each goal
 * clears onRange, so the next grab needs the player to enter the trigger again.
 */
using UnityEngine;

/// <summary>
/// Pulls the rock and plays the respective cutscene.
/// </summary>
public class RuinPullDoorActivationFinal2 : MonoBehaviour {
    //==========INTERNAL References
    float rotationValue;
    /// <summary>
    /// The AudioSource on the parent; its volume switches the drag sound on and off.
    /// </summary>
    AudioSource pushRock;
    /// <summary>
    /// Nothing here sets this to false.
    /// </summary>
    bool isEnabled = true;

    bool activated = false;
    bool onRange = false;
    /// <summary>
    /// False: the goal is passing +0.4. True: the goal is returning below 0.
    /// </summary>
    bool wasUsed = false;

    Vector3 root;
    float distanceRoot;

    /// <summary>
    /// Played once at the rock when a goal is reached.
    /// </summary>
    public AudioClip settle;

    //==========EXTERNAL References
    public GameObject cutscene1;
    /// <summary>
    /// The goals switch these two objects in opposite ways.
    /// </summary>
    public GameObject cutscene2;

    void Awake() {
        pushRock = transform.parent.GetComponent<AudioSource>();

        // The start is this object's own position; it moves because its parent is moved.
        root = transform.position;
        distanceRoot = 0f;
    }

    void Update() {
        if (onRange && isEnabled) {
            if (!activated) {
                if (InputMaster.DownKeyActivate && PlayerMovement.controlsEnabled
                    && GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.STANDING) {
                    GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.PUSH_PULL);
                    // Dragging runs at a fifth of full speed.
                    GameMaster.playerMovement.speed = GameMaster.playerMovement.fullSpeed / 5f;

                    //Player stands in front of the tombstone at a fixed place
                    Vector3 playerPos = GameMaster.player.transform.position;
                    // The player is snapped to this object's x; pushDelta is -1 on grab and 1 on
                    // release.
                    playerPos.x = gameObject.transform.position.x;
                    GameMaster.playerAnimations.pushDelta = -1;
                    GameMaster.player.transform.position = playerPos;

                    activated = true;
                }
            }
            else if (InputMaster.DownKeyActivate && GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.PUSH_PULL) {
                // A key release returns the player to STANDING at full speed.
                GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.STANDING);
                GameMaster.playerMovement.speed = GameMaster.playerMovement.fullSpeed;

                //Player stands in front of the tombstone at a fixed place
                Vector3 playerPos = GameMaster.player.transform.position;
                playerPos.x = gameObject.transform.position.x;
                GameMaster.playerAnimations.pushDelta = 1;
                GameMaster.player.transform.position = playerPos;

                activated = false;
            }
        }
    }

    void FixedUpdate() {
        if (activated) {
            if (InputMaster.HoldKeyLeft || InputMaster.HoldKeyRight) {
                // Random z wobble that keeps the tilt near 268–280 degrees.
                if (transform.rotation.eulerAngles.z < 280f && transform.rotation.eulerAngles.z > 268f)
                    transform.parent.RotateAround(transform.parent.position, Vector3.forward, -0.1f + Random.value * 0.2f);
                else if (transform.rotation.eulerAngles.z >= 280f)
                    transform.parent.RotateAround(transform.parent.position, Vector3.forward, -0.1f + Random.value * 0.1f);
                else
                    transform.parent.RotateAround(transform.parent.position, Vector3.forward, Random.value * 0.1f);

                // The parent follows the player's x velocity times the fixed step.
                transform.parent.Translate(new Vector3(GameMaster.playerMovement.velocity.x, 0f, 0f) * Time.deltaTime, Space.World);

                pushRock.volume = 1f;

                // Positive values mean the rock is right of where it started.
                distanceRoot = transform.position.x - root.x;

                //If the ranges of interation were surpassed (by the player or by the object)...
                if (!wasUsed) {
                    // Example: with root.x at 2, the rock at 2.45 gives 0.45, which is above 0.4,
                    // so cutscene1 turns on.
                    if (distanceRoot > 0.4f) {
                        if (activated) {
                            GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.PUSH_END);
                            GameMaster.playerMovement.speed = GameMaster.playerMovement.fullSpeed;
                            activated = false;
                        }
                        // Clearing onRange blocks new grabs until the player enters the trigger
                        // again.
                        onRange = false;
                        pushRock.volume = 0f;
                        // The settle clip plays once, apart from the pushRock source.
                        AudioSource.PlayClipAtPoint(settle, transform.position);

                        cutscene1.SetActive(true);
                        cutscene2.SetActive(false);
                        wasUsed = true;
                    }
                }
                else {
                    //It went to top position in attempt to replace the default position.
                    if (distanceRoot < 0f) {
                        // activated is true on this path, so the drag ends at the goal.
                        if (activated) {
                            GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.PUSH_END);
                            GameMaster.playerMovement.speed = GameMaster.playerMovement.fullSpeed;
                            activated = false;
                        }
                        onRange = false;
                        pushRock.volume = 0f;
                        AudioSource.PlayClipAtPoint(settle, transform.position);

                        // cutscene2 takes over once the rock is back left of its start.
                        cutscene1.SetActive(false);
                        cutscene2.SetActive(true);
                        // The +0.4 goal is set again, so the cutscenes can keep switching.
                        wasUsed = false;
                    }
                }
            }
            else
                pushRock.volume = 0f;
        }
        else
            pushRock.volume = 0f;
    }

    void OnTriggerEnter(Collider collider) {
        if (collider == GameMaster.player.GetComponent<Collider>())
            onRange = true;
    }

    void OnTriggerExit(Collider collider) {
        if (collider == GameMaster.player.GetComponent<Collider>())
            onRange = false;
    }
}
