/*
 * Lets the player push or pull a rock along x by up to one unit from its start, and turns that
 * offset into the elevator's rotation. Update grabs and releases the rock with the activate key
 * while the player is inside the trigger. While the rock is grabbed, FixedUpdate moves its parent
 * with the player's horizontal velocity, wobbles it and plays the push sound. The offset is
 * clamped to 0..1, and the push ends at either end. distanceRoot is both the saved start offset
 * applied in Awake and the live offset.
 */
using UnityEngine;

/// <summary>
/// Spins the tombstone and activates the respective ladder.
/// </summary>
public class MountainRuinBlock : MonoBehaviour {
    //==========INTERNAL References
    float rotationValue;
    /// <summary>
    /// The AudioSource on the parent; its volume is set to 1 or 0 to turn the push sound on and
    /// off.
    /// </summary>
    AudioSource pushRock;
    /// <summary>
    /// Nothing here sets this to false, so grabbing depends only on onRange and input.
    /// </summary>
    bool isEnabled = true;

    /// <summary>
    /// True while the player has hold of the rock.
    /// </summary>
    bool activated = false;
    /// <summary>
    /// True while the player's collider is inside this trigger.
    /// </summary>
    bool onRange = false;

    /// <summary>
    /// The parent's position in Awake, taken before the distanceRoot offset is applied; every
    /// offset is measured from it.
    /// </summary>
    Vector3 root;

    /// <summary>
    /// Rotated between downAngle and upAngle according to the push offset.
    /// </summary>
    public GameObject elevator;

    //==========EXTERNAL References
    /// <summary>
    /// The distance the rock has been pushed.
    /// </summary>
    public float distanceRoot;

    /// <summary>
    /// The upwards elevator's angle when fully pushed.
    /// </summary>
    public Vector3 upAngle;

    /// <summary>
    /// The upwards elevator's angle when fully pulled.
    /// </summary>
    public Vector3 downAngle;

    void Awake() {
        pushRock = transform.parent.GetComponent<AudioSource>();

        root = transform.parent.position;
        // distanceRoot is the Lerp factor, so 0.5 gives the rotation halfway between downAngle and
        // upAngle; Quaternion.Lerp clamps the factor to 0..1.
        elevator.transform.rotation = Quaternion.Lerp(Quaternion.Euler(downAngle), Quaternion.Euler(upAngle), distanceRoot);
        // root is read before this move, so a start value of 0.3 places the rock 0.3 units right
        // of root, and FixedUpdate later reads it back as 0.3.
        transform.parent.Translate(new Vector3(distanceRoot, 0f, 0f), Space.World);
    }

    void Update() {
        // Grab and release are only handled while the player is in range.
        if (onRange && isEnabled) {
            if (!activated) {
                // A grab needs the activate key, enabled controls and a standing player.
                if (InputMaster.DownKeyActivate && PlayerMovement.controlsEnabled 
                    && GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.STANDING) {
                    GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.PUSH_START);
                    // While pushing, movement drops to a tenth of full speed.
                    GameMaster.playerMovement.speed = GameMaster.playerMovement.fullSpeed / 10f;

                    //Player stands in front of the tombstone at a fixed place
                    Vector3 playerPos = GameMaster.player.transform.position;
                    // The player is snapped 2 units right of this object, both when grabbing and
                    // when releasing.
                    playerPos.x = gameObject.transform.position.x + 2f;
                    GameMaster.playerAnimations.pushDelta = -1;
                    GameMaster.player.transform.position = playerPos;

                    // Once this is set, FixedUpdate starts moving the rock.
                    activated = true;
                }
            }
            else if (InputMaster.DownKeyActivate && GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.PUSH_PULL) {
                // A release is accepted only while the player's state is PUSH_PULL; it sets
                // PUSH_END and restores full speed.
                GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.PUSH_END);
                GameMaster.playerMovement.speed = GameMaster.playerMovement.fullSpeed;

                //Player stands in front of the tombstone at a fixed place
                Vector3 playerPos = GameMaster.player.transform.position;
                playerPos.x = gameObject.transform.position.x + 2f;
                GameMaster.playerAnimations.pushDelta = -1;
                GameMaster.player.transform.position = playerPos;

                activated = false;
            }
        }
    }

    /// <summary>
    /// The rock moves only while it is grabbed and a horizontal key is held; in every other case
    /// the push sound is muted.
    /// </summary>
    void FixedUpdate() {
        if (activated) {
            if (InputMaster.HoldKeyLeft || InputMaster.HoldKeyRight) {
                // The wobble keeps the tilt near 268–280 degrees. Inside that band it turns by
                // ±0.1; at 280 or more it turns back by up to 0.1; below the band it turns forward
                // by up to 0.1.
                if (transform.rotation.eulerAngles.z < 280f && transform.rotation.eulerAngles.z > 268f)
                    transform.parent.RotateAround(transform.parent.position, Vector3.forward, -0.1f + Random.value * 0.2f);
                else if (transform.rotation.eulerAngles.z >= 280f)
                    transform.parent.RotateAround(transform.parent.position, Vector3.forward, -0.1f + Random.value * 0.1f);
                else
                    transform.parent.RotateAround(transform.parent.position, Vector3.forward, Random.value * 0.1f);

                // The rock follows the player's x velocity; inside FixedUpdate, Time.deltaTime
                // returns the fixed step.
                transform.parent.Translate(new Vector3(GameMaster.playerMovement.velocity.x, 0f, 0f) * Time.deltaTime, Space.World);

                pushRock.volume = 1f;

                //This navigates through the ladders' angles
                distanceRoot = transform.parent.position.x - root.x;
                // The elevator follows the live offset on every step.
                elevator.transform.rotation = Quaternion.Lerp(Quaternion.Euler(downAngle), Quaternion.Euler(upAngle), distanceRoot);

                //If the ranges of interation were surpassed (by the player or by the object)...
                if (distanceRoot > 1f || distanceRoot < 0f) {
                    // Example: an offset of 1.04 clamps to 1, and the rock is put back at root.x +
                    // 1 with root's y and z.
                    distanceRoot = Mathf.Clamp(distanceRoot, 0f, 1f);
                    transform.parent.position = new Vector3(root.x + distanceRoot, root.y, root.z);

                    // activated is true on this path, so crossing a limit always ends the push.
                    if (activated) {
                        GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.PUSH_END);
                        GameMaster.playerMovement.speed = GameMaster.playerMovement.fullSpeed;
                        activated = false;
                    }
                    // The sound stops at the limit even though the key is still held.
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
    /// Only the player's own collider changes onRange; other objects entering the trigger are
    /// ignored.
    /// </summary>
    void OnTriggerEnter(Collider collider) {
        if (collider == GameMaster.player.GetComponent<Collider>())
            onRange = true;
    }

    void OnTriggerExit(Collider collider) {
        if (collider == GameMaster.player.GetComponent<Collider>())
            onRange = false;
    }
}
