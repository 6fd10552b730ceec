/*
 * Lets the player move a rock by sliding its parent with the player's horizontal velocity,
 * finishing when it has moved far enough right. Update toggles PUSH_PULL with the activate key
 * while the player is in range. Starting a push cuts player speed to a fifth, snaps the player's x
 * onto this object and sets pushDelta to -1, and releasing restores speed and sets pushDelta to 1.
 * While a direction key is held, FixedUpdate slides and wobbles the parent and keeps the scrape
 * sound at full volume. More than 0.4 units right of the start, the player goes to PUSH_END and
 * the cutscene starts.
 */
using UnityEngine;

public class RuinPullDoorActivation2 : MonoBehaviour
{
    private float rotationValue;
    /// <summary>
    /// Taken from the parent in Awake, and set to full volume only while the rock moves.
    /// </summary>
    private AudioSource pushRock;
    public AudioClip settle;

    //Onrange Deactivator
    private bool isEnabled = true;

    //Control Stuff
    private bool activated;
    private bool onRange;
    /// <summary>
    /// This object's x at load, which the finish distance measures from.
    /// </summary>
    private Vector3 root;
    private float distanceRoot;

    public GameObject cutscene;

    void Awake()
    {
        pushRock = transform.parent.GetComponent<AudioSource>();
        root = transform.position;
        distanceRoot = 0;
    }

    // Update is called once per frame
    void Update()
    {
        //Activate Event
        if (onRange && isEnabled)
        {
            if (!activated)
            {
                if (InputMaster.DownKeyActivate && PlayerMovement.controlsEnabled && GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.STANDING)
                {
                    GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.PUSH_PULL);
                    // Pushing runs at a fifth of full speed, for example 5 becomes 1.
                    GameMaster.playerMovement.speed = GameMaster.playerMovement.fullSpeed / 5;
                    Vector3 position = GameMaster.player.transform.position;
                    // Snaps the player onto this object's x on both start and release.
                    position.x = gameObject.transform.position.x;

                    GameMaster.playerAnimations.pushDelta = -1;

                    GameMaster.player.transform.position = position;
                    activated = true;
                }
            }
            else
            {
                // Releasing needs the player still in PUSH_PULL; otherwise activated stays set.
                if (InputMaster.DownKeyActivate && GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.PUSH_PULL)
                {
                    GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.STANDING);
                    GameMaster.playerMovement.speed = GameMaster.playerMovement.fullSpeed;
                    Vector3 position = GameMaster.player.transform.position;
                    position.x = gameObject.transform.position.x;

                    GameMaster.playerAnimations.pushDelta = 1;

                    GameMaster.player.transform.position = position;
                    activated = false;
                }
            }
        }
    }
    private void FixedUpdate()
    {
        if (activated)
        {
            // Nothing moves unless a direction key is held, and the sound is cut then.
            if (InputMaster.HoldKeyLeft || InputMaster.HoldKeyRight)
            {
                // Between 268 and 280 degrees the tilt goes either way by up to 0.1. From 280 up
                // it only leans back down, and below 268 only up.
                if (transform.rotation.eulerAngles.z < 280 && transform.rotation.eulerAngles.z > 268.0f)
                {
                    transform.parent.RotateAround(transform.parent.position, Vector3.forward, (-0.1f + Random.value * 0.2f));
                }
                else if (transform.rotation.eulerAngles.z >= 280)
                {
                    transform.parent.RotateAround(transform.parent.position, Vector3.forward, (-0.1f + Random.value * 0.1f));
                }
                else
                {
                    transform.parent.RotateAround(transform.parent.position, Vector3.forward, Random.value * 0.1f);
                }

                // Translate works in the parent's own axes by default, moving it the player's
                // horizontal velocity times the frame time.
                transform.parent.Translate(new Vector3(GameMaster.playerMovement.velocity.x, 0, 0) * Time.deltaTime);
                pushRock.volume = 1;
                // Signed, and positive when this object is right of its start.
                distanceRoot = transform.position.x - root.x;

                // Finishes once more than 0.4 units right: a start of 3.0 and an x of 3.45 give
                // 0.45.
                if (distanceRoot > .4f)
                {
                    if (activated)
                    {
                        // Finishing sets PUSH_END and leaves the player's x where it is, unlike a
                        // manual release.
                        GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.PUSH_END);
                        GameMaster.playerMovement.speed = GameMaster.playerMovement.fullSpeed;
                        activated = false;
                    }

                    // Clearing isEnabled and onRange keeps Update from starting another push.
                    isEnabled = false;
                    onRange = false;
                    pushRock.volume = 0;

                    AudioSource.PlayClipAtPoint(settle, transform.position);
                    cutscene.SetActive(true);

                }
            }
            else
            {
                pushRock.volume = 0;
            }
        }
        else
        {
            // Stays silent whenever no push is active.
            pushRock.volume = 0;
        }
    }
    private void OnTriggerEnter(Collider collider)
    {
        if (collider == GameMaster.player.GetComponent<Collider>())
        {
            onRange = true;
        }
    }
    private void OnTriggerExit(Collider collider)
    {
        if (collider == GameMaster.player.GetComponent<Collider>())
        {
            onRange = false;
        }
    }
}
