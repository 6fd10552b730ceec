/*
 * Lets the player drag a rock between two stops one unit apart and shows one of two ladders
 * depending on which stop it rests at. Awake shows only the top ladder when the saved offset is
 * exactly 1 and only the bottom ladder otherwise, then offsets the rock by that amount. Update
 * grabs the rock on the activate key; FixedUpdate moves it with the player's x velocity until the
 * offset leaves 0..1. The rock is then clamped to the stop, the ladders are swapped to match and
 * the player stands again. Nothing releases the rock by key.
 */
using UnityEngine;

/// <summary>
/// Spins the tombstone and activates the respective ladder.
/// </summary>
public class MountainRuinBlock2 : MonoBehaviour {
    //==========INTERNAL References
    float rotationValue;
    /// <summary>
    /// The AudioSource on the parent, used as the looping push sound.
    /// </summary>
    AudioSource pushRock;
    /// <summary>
    /// Nothing here sets this to false.
    /// </summary>
    bool isEnabled = true;

    /// <summary>
    /// True from the grab until the rock reaches a stop.
    /// </summary>
    bool activated = false;
    /// <summary>
    /// True while the player's collider is inside this trigger.
    /// </summary>
    bool onRange = false;

    /// <summary>
    /// The parent's position before the start offset; offsets are measured from it.
    /// </summary>
    Vector3 root;

    /// <summary>
    /// Only one of these two ladders is active at a time.
    /// </summary>
    public GameObject ladderTop;
    public GameObject ladderBot;

    //==========EXTERNAL References
    /// <summary>
    /// The distance the rock has been pushed.
    /// </summary>
    public float distanceRoot;

    /// <summary>
    /// The upwards elevator's angle when fully pushed.
    /// </summary>
    public Vector3 upPosition;

    /// <summary>
    /// The upwards elevator's angle when fully pulled.
    /// </summary>
    public Vector3 downPosition;

    void Awake() {
        pushRock = transform.parent.GetComponent<AudioSource>();

        root = transform.parent.position;
        // This is an exact comparison: any value other than 1, such as 0.99, keeps the bottom
        // ladder.
        if (distanceRoot == 1f)
            ladderBot.SetActive(false);
        else
            ladderTop.SetActive(false);

        // Applies the saved offset so that FixedUpdate reads it back from the position.
        transform.parent.Translate(new Vector3(distanceRoot, 0f, 0f), Space.World);
    }

    void Update() {
        if (onRange && isEnabled) {
            if (!activated) {
                if(InputMaster.DownKeyActivate && PlayerMovement.controlsEnabled
                    && GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.STANDING) {
                    // The grab goes straight to PUSH_PULL and drops the speed to a tenth of full
                    // speed.
                    GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.PUSH_PULL);
                    GameMaster.playerMovement.speed = GameMaster.playerMovement.fullSpeed / 10f;

                    //Player stands in front of the tombstone at a fixed place
                    Vector3 playerPos = GameMaster.player.transform.position;
                    // The player is put on the nearer side. With this object at x=10, a player at
                    // 10.5 stands at 10 with pushDelta 1, and a player at 11.2 stands at 12 with
                    // pushDelta -1.
                    if (GameMaster.player.transform.position.x < gameObject.transform.position.x + 1f) {
                        //The player is closer to the default position
                        playerPos.x = gameObject.transform.position.x;
                        GameMaster.playerAnimations.pushDelta = 1;
                    }
                    else {
                        //The player is closer to the up position
                        playerPos.x = gameObject.transform.position.x + 2f;
                        GameMaster.playerAnimations.pushDelta = -1;
                    }
                    GameMaster.player.transform.position = playerPos;

                    // After this, Update does nothing more; only reaching a stop in FixedUpdate
                    // clears it.
                    activated = true;
                }
            }
        }
    }

    void FixedUpdate() {
        if (activated) {
            if (InputMaster.HoldKeyLeft || InputMaster.HoldKeyRight) {
                // Random z wobble that keeps the tilt near 268–280 degrees, as in the other rock
                // blocks.
                if (transform.rotation.eulerAngles.z < 280f && transform.rotation.eulerAngles.z > 268f)
                    transform.parent.RotateAround(transform.parent.position, Vector3.forward, -0.1f + Random.value * 0.2f);
                else if (transform.rotation.eulerAngles.z >= 280f)
                    transform.parent.RotateAround(transform.parent.position, Vector3.forward, -0.1f + Random.value * 0.1f);
                else
                    transform.parent.RotateAround(transform.parent.position, Vector3.forward, Random.value * 0.1f);

                // The rock moves by the player's x velocity times the fixed step.
                transform.parent.Translate(new Vector3(GameMaster.playerMovement.velocity.x, 0f, 0f) * Time.deltaTime, Space.World);

                // The push sound is on while the rock is being moved.
                pushRock.volume = 1f;

                //This navigates through the ladders' angles
                distanceRoot = transform.parent.position.x - root.x;

                //If the ranges of interation were surpassed (by the player or by the object)...
                if (distanceRoot > 1f || distanceRoot < 0f) {
                    // Clamping makes distanceRoot exactly 0 or 1 here.
                    distanceRoot = Mathf.Clamp(distanceRoot, 0f, 1f);
                    // The rock is snapped to the stop at root.x + distanceRoot, with root's y and
                    // z.
                    transform.parent.position = new Vector3(root.x + distanceRoot, root.y, root.z);

                    // 1 means the far stop, which shows the top ladder; 0 shows the bottom ladder.
                    if (distanceRoot == 1f) {
                        ladderBot.SetActive(false);
                        ladderTop.SetActive(true);
                    }
                    else {
                        ladderTop.SetActive(false);
                        ladderBot.SetActive(true);
                    }

                    if (activated) {
                        // The player is returned to STANDING at full speed, which ends the drag.
                        GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.STANDING);
                        GameMaster.playerMovement.speed = GameMaster.playerMovement.fullSpeed;
                        activated = false;
                    }
                    // The sound stops even if the key is still held.
                    pushRock.volume = 0f;
                }
            }
            else
                pushRock.volume = 0f;
        }
        else
            pushRock.volume = 0f;
    }

    /// <summary>
    /// Only the player's collider counts as being in range.
    /// </summary>
    void OnTriggerEnter(Collider collider) {
        if (collider == GameMaster.player.GetComponent<Collider>())
            onRange = true;
    }

    /// <summary>
    /// Leaving the trigger stops new grabs; an active drag goes on.
    /// </summary>
    void OnTriggerExit(Collider collider) {
        if (collider == GameMaster.player.GetComponent<Collider>())
            onRange = false;
    }
}
