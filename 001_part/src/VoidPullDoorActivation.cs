/*
 * Lets the player push or pull a box along x. The box moves through a CharacterController on its
 * parent, so it falls under gravity and follows slopes. Once the box is more than
 * activationDistance from its start, it fires a cutscene a single time. direction fixes which side
 * of the start the box may travel to; crossing to the other side snaps the parent's x back to
 * root.x. Update grabs when the player is standing and facing the collider centre from either
 * side, and releases on a second press. FixedUpdate moves the box, carries the player along,
 * wobbles the box and fades the push sound.
 */
using UnityEngine;



/// <summary>
/// Pulls a box from a triggered area.
/// </summary>
public class VoidPullDoorActivation : MonoBehaviour {
    //==========INTERNAL

    public enum Direction { LEFT, RIGHT }
    /// <summary>
    /// The direction the player must push this to. It prevents movement on the other direction.
    /// </summary>
    [Tooltip("The direction the player must push this to. It prevents movement on the other direction.")]
    public Direction direction;
    /// <summary>
    /// The controller on the parent; while it is disabled, FixedUpdate does nothing at all.
    /// </summary>
    CharacterController controller;
    /// <summary>
    /// Velocity in units per second. After each move it is replaced by the actual displacement, so
    /// movement that was blocked does not build up.
    /// </summary>
    Vector3 velocity;

    /// <summary>
    /// Gravity's acceleration.
    /// </summary>
    [Tooltip("Gravity's acceleration.")]
    public float gravity;

    /// <summary>
    /// Not read by any of the methods here.
    /// </summary>
    float rotationValue;
    AudioSource pushRock;
    /// <summary>
    /// Set to false once the activation distance is passed, which blocks any later grab.
    /// </summary>
    bool isEnabled = true;

    /// <summary>
    /// The sound that plays once the rock is done being pulled.
    /// </summary>
    [Tooltip("The sound that plays once the rock is done being pulled.")]
    public AudioClip settle;

    bool activated = false;
    bool onRange = false;

    /// <summary>
    /// This object's position in Awake; both the allowed side and the distance are measured from
    /// it.
    /// </summary>
    Vector3 root;
    float distanceRoot;

    //=========== EXTERNAL
    /// <summary>
    /// How far the rock must be pushed/pulled to activate.
    /// </summary>
    [Tooltip("How far the rock must be pushed/pulled to activate.")]
    public float activationDistance;

    /// <summary>
    /// The cutscene that plays once the rock is done being pulled
    /// </summary>
    [Tooltip("The cutscene that plays once the rock is done being pulled")]
    public GameObject cutscene;

    /// <summary>
    /// The grab point and the player's side come from this collider's centre, not from the
    /// transform position.
    /// </summary>
    BoxCollider boxCollider;

    void Awake() {
        velocity = Vector3.zero;

        controller = transform.parent.GetComponent<CharacterController>();
        pushRock = transform.parent.GetComponent<AudioSource>();

        root = transform.position;
        distanceRoot = 0f;

        // The as cast yields null for any other collider type; the grab checks read
        // boxCollider.center, so a BoxCollider is required.
        boxCollider = (GetComponent<Collider>() as BoxCollider);
    }

    void Update() {
        if (onRange && isEnabled) {
            if (!activated) {
                // Facing check: a player left of the centre must face RIGHT and a player right of
                // it must face LEFT. With the centre at x=3, a player at 2 facing LEFT cannot
                // grab.
                if (GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.STANDING && InputMaster.DownKeyActivate && PlayerMovement.controlsEnabled
                    && ((GameMaster.player.transform.position.x < transform.position.x + boxCollider.center.x && GameMaster.playerAnimations.direction == PlayerAnimations.TurnDirection.RIGHT)
                     || (GameMaster.player.transform.position.x > transform.position.x + boxCollider.center.x && GameMaster.playerAnimations.direction == PlayerAnimations.TurnDirection.LEFT))) {
                    // PushStart receives the world position of the collider centre.
                    GameMaster.playerMovement.PushStart(transform.position + boxCollider.center);

                    activated = true;
                }
            }
            else {
                if (InputMaster.DownKeyActivate && GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.PUSH_PULL) {
                    // A manual release goes through PushEnd, the same as passing the activation
                    // distance.
                    GameMaster.playerMovement.PushEnd();
                    activated = false;
                }
            }
        }
    }

    void FixedUpdate() {
        if (controller.enabled) {
            //This method moves the rock while following the slope

            //Gravity
            velocity.y -= gravity * Time.deltaTime;
            // Upward velocity is discarded, so the box only falls or rests; a positive gravity
            // value pulls it down.
            if (velocity.y > 0f) velocity.y = 0f;

            //Player's speed and input
            if (activated) {
                // The box takes the player's x speed only while it is grabbed.
                velocity.x = GameMaster.playerMovement.velocity.x;
            }
            else {
                velocity.x = 0f;
                // A Lerp factor of 0.2 cuts the volume by a fifth on each step, for example 1 →
                // 0.8 → 0.64.
                pushRock.volume = Mathf.Lerp(pushRock.volume, 0f, 0.2f);
            }

            // Used below to measure how far the move actually went.
            Vector3 oldPosition = transform.position;

            // Move applies collisions and slopes, so the box may travel less than requested.
            controller.Move(velocity * Time.deltaTime);

            // Works on the parent's position after the move; if the box crossed to the forbidden
            // side of root.x, x is reset to root.x.
            Vector3 pos = transform.parent.position;

            //Prevents it from going too far
            if ((direction == Direction.LEFT && transform.position.x > root.x) || (direction == Direction.RIGHT && transform.position.x < root.x))
                pos.x = root.x;
            // z is pinned to 0 on every step.
            pos.z = 0f;
            transform.parent.position = pos;

            //The player is moved with the box
            if (activated) {
                Vector3 playerPos = GameMaster.player.transform.position;
                // The player is kept 1 unit beside the collider centre, on whichever side they are
                // already on.
                if (GameMaster.player.transform.position.x < gameObject.transform.position.x + boxCollider.center.x)
                    playerPos.x = gameObject.transform.position.x + boxCollider.center.x - 1.0f;
                else
                    playerPos.x = gameObject.transform.position.x + boxCollider.center.x + 1.0f;
                GameMaster.player.transform.position = playerPos;
            }

            // Recomputed from the real displacement of this object, including any snap back to
            // root.x.
            velocity = (transform.position - oldPosition) / Time.deltaTime;

            if (activated) {
                //This controlls the rotation and pair rocking loop sound
                if (velocity.x > 0.1f || velocity.x < -0.1f) {
                    pushRock.volume = Mathf.Lerp(pushRock.volume, 1f, 0.2f);
                    // The tilt is kept near level. Within 2 degrees of 0 it turns by ±0.5; between
                    // 2 and 180 it turns back by up to 0.5; otherwise it turns forward by up to
                    // 0.5.
                    if (transform.rotation.eulerAngles.z < 2f || transform.rotation.eulerAngles.z > 358f)
                        transform.parent.RotateAround(transform.parent.position, Vector3.forward, -0.5f + Random.value * 1f);
                    else if (transform.rotation.eulerAngles.z < 180f)
                        transform.parent.RotateAround(transform.parent.position, Vector3.forward, -0.5f + Random.value * 0.5f);
                    else
                        transform.parent.RotateAround(transform.parent.position, Vector3.forward, Random.value * 0.5f);
                }
                else
                    pushRock.volume = Mathf.Lerp(pushRock.volume, 0f, 0.2f);

                //This part verifies if the activation distance was surpassed
                distanceRoot = Mathf.Abs(transform.position.x - root.x);
                // Example: with root.x at 0 and activationDistance 3, the box at -3.2 gives 3.2
                // and triggers.
                if (distanceRoot > activationDistance) {
                    GameMaster.playerMovement.PushEnd();
                    activated = false;
                    isEnabled = false;
                    // Clearing onRange and isEnabled together makes this branch run once.
                    onRange = false;
                    AudioSource.PlayClipAtPoint(settle, transform.position);

                    // The cutscene object is switched on; nothing here switches it off.
                    cutscene.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Only the player's own collider puts the box in range.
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
