/*
 * Lets the player push a rock by moving its parent directly with the player's horizontal velocity,
 * with no CharacterController. Update toggles the PUSH_PULL state with the activate key while the
 * player is in range. Starting a push slows the player to a fifth of full speed and snaps the
 * player's x onto this object, and releasing restores both. While pushing with a direction held,
 * FixedUpdate slides and wobbles the parent and keeps the scrape sound at full volume. Once this
 * object is more than 0.4 units left of its start, the player goes to PUSH_END, speed is restored,
 * input here stops for good and the cutscene starts.
 */
using UnityEngine;

public class RuinPullDoorActivation1 : MonoBehaviour
{
    private float rotationValue;
    /// <summary>
    /// Taken from the parent in Awake. FixedUpdate sets its volume to 1 while the rock moves and to
    /// 0 at all other times.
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
                    // A fifth of full speed while pushing, for example 5 becomes 1; release or
                    // finishing restores it.
                    GameMaster.playerMovement.speed = GameMaster.playerMovement.fullSpeed / 5;
                    Vector3 position = GameMaster.player.transform.position;
                    // Snaps the player onto this object's x on both start and release.
                    position.x = gameObject.transform.position.x;

                    GameMaster.playerAnimations.pushDelta = 1;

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
            // The rock moves only while a direction key is held; otherwise the sound is cut.
            if (InputMaster.HoldKeyLeft || InputMaster.HoldKeyRight)
            {                
                // Between 268 and 280 degrees the wobble goes either way; from 280 up it leans back
                // down, and from 268 down it leans back up.
                if (transform.rotation.eulerAngles.z < 280 && transform.rotation.eulerAngles.z > 268.0f)
                {
                    // Each step is at most 0.1 degrees either way, so the lean changes slowly.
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

                // Translate works in the parent's own axes by default; each step moves it the
                // player's horizontal velocity times the frame time.
                transform.parent.Translate(new Vector3(GameMaster.playerMovement.velocity.x, 0, 0) * Time.deltaTime);
                pushRock.volume = 1;
                // Signed, and negative when this object is left of its start.
                distanceRoot = transform.position.x - root.x;

                // Finishes once more than 0.4 units left: a start of 10.0 and an x of 9.55 give
                // -0.45.
                if (distanceRoot < -.4f)
                {
                    if (activated)
                    {
                        // Unlike a manual release, finishing sets PUSH_END and leaves the player's
                        // x where it is.
                        GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.PUSH_END);
                        GameMaster.playerMovement.speed = GameMaster.playerMovement.fullSpeed;
                        activated = false;
                    }

                    // Clearing isEnabled keeps Update from starting another push.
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
