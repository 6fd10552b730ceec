/*
 * Lets the player grab a rock and drag it along x between its start and a point activationDistance
 * away. This component sits on a child, and the parent carries the CharacterController that moves
 * the rock. Update toggles the hold with the activate key. FixedUpdate applies gravity, copies the
 * player's x velocity while held, clamps the parent to the range, keeps the player beside the rock
 * and wobbles it. Reaching the far end while held releases the player, plays a settle sound and
 * enables that end's cutscene collider.
 */
using UnityEngine;

public class MountainPullBlock : MonoBehaviour
{

	//whether or not behaviour is enabled
	private bool isEnabled = true;

    //position
    public enum BlockPosition { LEFT, RIGHT}
    [Tooltip("The starting position.")]
    public BlockPosition startingPosition;
    /// <summary>
    /// The end the rock last settled at; it flips only when the opposite end is reached while the
    /// rock is held.
    /// </summary>
    private BlockPosition currentBlockPosition;

    //values for movement
    private CharacterController controller;
    private Vector3 velocity;

    [Tooltip("Gravity's acceleration.")]
    public float gravity;
    
    //rolling animation
    private float rotationValue;

    public AudioSource pushRock;
    [Tooltip("The sound that plays once the rock is done being pulled.")]
    public AudioClip settle;

    //activation
    private bool activated;
    private bool onRange;

    //movement range
    private Vector3 root;
    /// <summary>
    /// root is the child's world position at Awake; the range runs from there to the right for a
    /// LEFT start and to the left for a RIGHT start.
    /// </summary>
    [Tooltip("How far the rock must be pushed/pulled to activate.")]
    public float activationDistance;


    [Tooltip("The cutscene that plays once the rock settles on the LEFT position.")]
    public GameObject leftCutscene;
    [Tooltip("The cutscene that plays once the rock settles on the RIGHT position.")]
    public GameObject rightCutscene;

    private BoxCollider boxCollider;


    void Awake()
    {
        velocity = Vector3.zero;
        controller = transform.parent.GetComponent<CharacterController>();
        root = transform.position;
        currentBlockPosition = startingPosition;
        boxCollider = GetComponent<Collider>() as BoxCollider;
    }

    void Update()
    {
		if (onRange && isEnabled)
		{
			if (!activated)
			{
                if (GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.STANDING &&
                    InputMaster.DownKeyActivate && PlayerMovement.controlsEnabled)
                {
                    // The player must face the rock: left of the collider centre and facing right,
                    // or right of it and facing left.
                    if (((GameMaster.player.transform.position.x < transform.position.x + boxCollider.center.x &&
                        GameMaster.playerAnimations.direction == PlayerAnimations.TurnDirection.RIGHT)
                        ||
                        (GameMaster.player.transform.position.x > transform.position.x + boxCollider.center.x &&
                        GameMaster.playerAnimations.direction == PlayerAnimations.TurnDirection.LEFT)))
                    {
						GameMaster.playerMovement.PushStart(transform.position + boxCollider.center);
						activated = true;
                    }
                }
			}
			else if (InputMaster.DownKeyActivate && GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.PUSH_PULL)
			{
                GameMaster.playerMovement.PushEnd();
				activated = false;
			}
		}
    }

	void FixedUpdate()
	{
        //only work while controller is on
        if (controller.enabled)
        {
          
			//velocity from gravity
			this.velocity.y -= gravity * Time.deltaTime;
			// Upward speed is dropped; because velocity is rebuilt from the real displacement
			// after each step, a grounded rock's fall speed goes back to 0 instead of building up.
			this.velocity.y = this.velocity.y > 0 ? 0 : this.velocity.y;

			//velocity from the player on the X axis
			if (activated)
			{
                this.velocity.x = GameMaster.playerMovement.velocity.x;
			}
			else
			{
                this.velocity.x = 0;
				// Each fixed step cuts the pushing sound's volume by 20% toward 0.
				pushRock.volume = Mathf.Lerp(pushRock.volume, 0, 0.2f);
			}

			//save current position prior to movement
            Vector3 formerPosition = transform.position;

            //movement
            controller.Move(this.velocity * Time.deltaTime);
			bool hitLeft = false;
			bool hitRight = false;


			//parent/visual block movement
			Vector3 mountPosition = this.transform.parent.position;

			// Sets the parent's x to the limit the child passed and records which end was hit;
			// inside the range, the parent keeps its x.
			if (startingPosition == BlockPosition.LEFT)
			{
				if (transform.position.x < root.x)
				{
					mountPosition.x = root.x;
					hitLeft = true;
				}
				else if (transform.position.x > root.x + activationDistance)
				{
					mountPosition.x = root.x + activationDistance;
					hitRight = true;
				}
			}
			else
			{
				if (transform.position.x > root.x)
				{
					mountPosition.x = root.x;
					hitRight = true;
				}
				else if (transform.position.x < root.x - activationDistance)
				{
					mountPosition.x = root.x + activationDistance;
					hitLeft = true;
				}
			}

            // Re-applies the far limit, so for a RIGHT start an overshoot ends at root.x -
            // activationDistance.
            if(startingPosition == BlockPosition.LEFT && transform.position.x > root.x + activationDistance)
            {
                mountPosition.x = root.x + activationDistance;
            }
            else if(startingPosition == BlockPosition.RIGHT && transform.position.x < root.x - activationDistance)
            {
                mountPosition.x = root.x - activationDistance;
            }

            // The parent is held at z 0.
            mountPosition.z = 0;
            this.transform.parent.position = mountPosition;

			//player movement

			//if still holding, move with the player
			if (activated)
			{
                Vector3 playerPos = GameMaster.player.transform.position;
				// While the rock is held, the player is kept 1 unit to the left or right of the
				// collider centre, on whichever side they already stand.
				if (GameMaster.player.transform.position.x < gameObject.transform.position.x + boxCollider.center.x)
				{
					playerPos.x = gameObject.transform.position.x + boxCollider.center.x - 1f;
				}
				else
				{
					playerPos.x = gameObject.transform.position.x + boxCollider.center.x + 1f;
				}
                GameMaster.player.transform.position = playerPos;

			}

            //distance covered to calculate the next move's distance
			velocity = (transform.position - formerPosition) / Time.deltaTime;



			//visual rotation
			if(activated)
			{
				// Above 0.05 units per second the sound plays at full volume and the rock wobbles
				// about z by up to half a degree: either way within 2 degrees of upright,
				// otherwise nudged back toward upright.
				if (velocity.x > 0.05f || velocity.x < -0.05f)
				{
					pushRock.volume = 1;
					if (transform.rotation.eulerAngles.z < 2 ||
						transform.rotation.eulerAngles.z > 358)
					{
						transform.parent.RotateAround(transform.parent.position, Vector3.forward, -0.5f + Random.value * 1);
					}
					else if (transform.rotation.eulerAngles.z < 180)
					{
						transform.parent.RotateAround(transform.parent.position, Vector3.forward, -0.5f + Random.value * 0.5f);
					}
					else
					{
						transform.parent.RotateAround(transform.parent.position, Vector3.forward, Random.value * 0.5f);
					}
				}
				else
				{
					pushRock.volume = Mathf.Lerp(pushRock.volume, 0, 0.2f);
				}

				//at the ends, make the player and block stop moving; also activate the cutscene of that end
				if (hitLeft && currentBlockPosition == BlockPosition.RIGHT)
				{
	                // Only the end opposite currentBlockPosition counts, so touching the end the
	                // rock already rests at does nothing.
	                GameMaster.playerMovement.PushEnd();
					activated = false;
					AudioSource.PlayClipAtPoint(settle, transform.position);
					currentBlockPosition = BlockPosition.LEFT;
					// The cutscene object is not called directly; only its collider is switched
					// on.
					leftCutscene.GetComponent<Collider>().enabled = true;
				}
				else if(hitRight && currentBlockPosition == BlockPosition.LEFT)
				{
	                GameMaster.playerMovement.PushEnd();
	                activated = false;
					AudioSource.PlayClipAtPoint(settle, transform.position);
					currentBlockPosition = BlockPosition.RIGHT;
					rightCutscene.GetComponent<Collider>().enabled = true;
				}
			}

        }
    }


	void OnTriggerEnter(Collider collider)
	{
		if (collider == GameMaster.player.GetComponent<Collider>())
		{
			// Set only by the player's collider; Update reads it before allowing a grab or a
			// release.
			onRange = true;
		}
	}

	void OnTriggerExit(Collider collider)
	{
		if (collider == GameMaster.player.GetComponent<Collider>())
		{
			onRange = false;
		}
	}


}
