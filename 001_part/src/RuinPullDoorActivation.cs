/*
 * Lets the player push or pull a rock whose parent carries a CharacterController, and starts a
 * cutscene once the rock has moved far enough. Update starts and ends the push through
 * PlayerMovement.PushStart and PushEnd when the activate key is pressed in range, as long as the
 * player faces the collider's centre. FixedUpdate applies gravity and copies the player's
 * horizontal velocity while pushing. It also keeps the rock from moving past its start on the
 * blocked side, holds the player one unit beside it and wobbles it. Moving farther than
 * activationDistance from the start ends the push for good and plays the settle sound.
 */
using UnityEngine;

public class RuinPullDoorActivation : MonoBehaviour
{
    [Tooltip("The direction the player must push this to. It prevents movement on the other direction.")]
    public Direction direction;
    public enum Direction
    {
        LEFT,
        RIGHT
    }

    /// <summary>
    /// Belongs to the parent, which is the object that moves and rotates, and this object follows
    /// it.
    /// </summary>
    private CharacterController controller;
    /// <summary>
    /// Carries vertical speed between physics steps for gravity, and is recomputed each step from
    /// the distance actually moved.
    /// </summary>
    private Vector3 velocity;
    [Tooltip("Gravity's acceleration.")]
    public float gravity;
    private float rotationValue;
    public AudioSource pushRock;
    [Tooltip("The sound that plays once the rock is done being pulled.")]
    public AudioClip settle;

    //Onrange Deactivator
    private bool isEnabled = true;

    //Control Stuff
    private bool activated;
    private bool onRange;
    /// <summary>
    /// This object's position at load, which both the blocking check and the finish distance
    /// measure from.
    /// </summary>
    private Vector3 root;
    private float distanceRoot;

    [Tooltip("How far the rock must be pushed/pulled to activate.")]
    public float activationDistance;

    [Tooltip("The cutscene that plays once the rock is done being pulled")]
    public GameObject cutscene;

    /// <summary>
    /// Its centre, added to this object's position, marks the rock's middle for the facing test,
    /// PushStart and the player's placement.
    /// </summary>
    private BoxCollider boxCollider;

    void Awake()
    {
        velocity = Vector3.zero;
        // Needs a parent with a CharacterController, since FixedUpdate reads controller.enabled.
        controller = transform.parent.GetComponent<CharacterController>();        
        root = transform.position;
        distanceRoot = 0;
        boxCollider = GetComponent<Collider>() as BoxCollider;
    }
    // Update is called once per frame
    void Update()
    {
        //Activate Event
        if (onRange && isEnabled )
        {
            if (!activated)
            {
                // The player must be left of the centre facing right, or right of it facing left,
                // and must be STANDING; the brackets keep the two facing cases as one term beside
                // the && tests.
                if (InputMaster.DownKeyActivate && PlayerMovement.controlsEnabled && (GameMaster.player.transform.position.x < transform.position.x + boxCollider.center.x && GameMaster.playerAnimations.direction == PlayerAnimations.TurnDirection.RIGHT
                    || GameMaster.player.transform.position.x > transform.position.x + boxCollider.center.x && GameMaster.playerAnimations.direction == PlayerAnimations.TurnDirection.LEFT) && GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.STANDING)
                {

                    GameMaster.playerMovement.PushStart(transform.position + boxCollider.center);

                    activated = true;
                }
            }
            else
            {
                // Releasing needs the player still in PUSH_PULL; otherwise activated stays set.
                if (InputMaster.DownKeyActivate && GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.PUSH_PULL)
                {
                    GameMaster.playerMovement.PushEnd();

                    activated = false;
                }
            }
        }
    }
    private void FixedUpdate()
    {
        // Nothing moves while the controller is switched off.
        if (controller.enabled)
        {
            //For adding the gravity
            velocity.y -= gravity * Time.deltaTime;
            //Make sure the character movement isn't being penalized
            if (velocity.y > 0) velocity.y = 0;

            if (activated)
            {
                // While pushing, the rock takes the player's horizontal speed, so the player
                // drives it.
                velocity.x = GameMaster.playerMovement.velocity.x;
            }
            else
            {
                velocity.x = 0;                
                // Keeps 80% of the volume each physics step, so the scrape fades out over a few
                // steps.
                pushRock.volume = Mathf.Lerp(pushRock.volume, 0, .2f);
            }

            // Saved so the real displacement can be measured after Move, which collisions can
            // shorten.
            Vector3 oldPosition = transform.position;
            controller.Move(velocity * Time.deltaTime);

            Vector3 parentPosition = transform.parent.position;
            //Makes sure the rock don't actually go anywhere in the X axis
            if ( (direction == Direction.LEFT && transform.position.x > root.x) 
                || direction == Direction.RIGHT && transform.position.x < root.x)
            {
                // For LEFT the rock may only go left of its start, and for RIGHT only right;
                // otherwise the parent's x is reset to the start x.
                parentPosition.x = root.x;
            }            
            // The parent's z is reset to 0 every step.
            parentPosition.z = 0;
            transform.parent.position = parentPosition;
            ////This really shouldn't be this way, but i'm currently out of ideas. I blame the CharacterMovement and its input system
            if (activated)
            {
                // Holds the player one unit left or right of the rock's centre, on the side the
                // player is standing.
                Vector3 pos = GameMaster.player.transform.position;
                if (GameMaster.player.transform.position.x < gameObject.transform.position.x + boxCollider.center.x)
                {
                    pos.x = gameObject.transform.position.x + boxCollider.center.x - 1.0f;
                }
                else
                {
                    pos.x = gameObject.transform.position.x + boxCollider.center.x + 1.0f;
                }
                GameMaster.player.transform.position = pos;
            }
            // Velocity becomes the distance really moved, including the reset above, so a blocked
            // rock reads near zero below.
            velocity = (transform.position - oldPosition) / Time.deltaTime;
            if (activated)
            {
                // Above 0.1 units per second counts as moving, which sets full volume and a small
                // random tilt.
                if (velocity.x > 0.1f || velocity.x < -0.1f)
                {
                    pushRock.volume = 1;
                    // Within 2 degrees of upright the tilt is between -0.5 and 0.5. From 2 to 180
                    // degrees it is between -0.5 and 0, and above that between 0 and 0.5, so the
                    // lean drifts back toward upright.
                    if (transform.rotation.eulerAngles.z < 2 || transform.rotation.eulerAngles.z > 358.0f)
                    {
                        transform.parent.RotateAround(transform.parent.position, Vector3.forward, (-0.5f + Random.value * 1.0f));
                    }
                    else if (transform.rotation.eulerAngles.z < 180)
                    {
                        transform.parent.RotateAround(transform.parent.position, Vector3.forward, (-0.5f + Random.value * 0.5f));
                    }
                    else
                    {
                        transform.parent.RotateAround(transform.parent.position, Vector3.forward, Random.value * 0.5f);
                    }
                }
                else
                {
                    pushRock.volume = Mathf.Lerp(pushRock.volume, 0, .2f);
                }

                // Absolute distance, so either side counts, though the reset above only allows
                // one.
                distanceRoot = Mathf.Abs(transform.position.x - root.x);

                // Past activationDistance the push ends for good: the range and enable flags are
                // cleared and the cutscene object is switched on.
                if (distanceRoot > activationDistance)
                {
                    GameMaster.playerMovement.PushEnd();

                    activated = false;
                    isEnabled = false;
                    onRange = false;

                    AudioSource.PlayClipAtPoint(settle, transform.position);
                    cutscene.SetActive(true);
                }
            }
        }

    }
    private void OnTriggerEnter(Collider collider)
    {
        if (collider == GameMaster.player.GetComponent<Collider>())
        {
            onRange = true;
        }
    }
    /// <summary>
    /// Leaving range does not end an active push; only the activate key or the finish does.
    /// </summary>
    private void OnTriggerExit(Collider collider)
    {
        if (collider == GameMaster.player.GetComponent<Collider>())
        {
            onRange = false;
        }
    }
}
