/*
 * Moves a pushable block through its parent's CharacterController during a push, then hands it to
 * rigidbody physics at a gap. The triggers track whether the player is in range. Update starts a
 * push when the standing player faces the block and presses activate, and ends it on a second
 * press. FixedUpdate applies gravity, copies the player's horizontal speed, pins the player one
 * unit aside, wobbles the block and drives the scrape sound.
 */
using UnityEngine;

public class PushableActivation : MonoBehaviour {

	CharacterController controller;
	Vector3 velocity;

	public float gravity;

	private float rotationValue;
	public AudioSource pushRock;
	public AudioClip fallSound;
	public GameObject particles1;
	public GameObject particles2;

	bool activated;
	bool isEnabled = true;

	bool onRange;

	public Mesh colliderMesh;

	// Use this for initialization
	void Awake()
	{
		velocity = Vector3.zero;

		// The controller sits on the parent, so movement, Z flattening and the switch to physics
		// all act on the parent object.
		controller = transform.parent.GetComponent<CharacterController>();
	}

	// Update is called once per frame
	void Update()
	{
		if(onRange)
		{
			if(isEnabled)
			{
				if(!activated)
				{
					if(GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.STANDING
					&& InputMaster.DownKeyActivate
					&& PlayerMovement.controlsEnabled
					&& ((GameMaster.player.transform.position.x < transform.position.x && GameMaster.playerAnimations.direction == PlayerAnimations.TurnDirection.RIGHT)
					||  (GameMaster.player.transform.position.x > transform.position.x && GameMaster.playerAnimations.direction == PlayerAnimations.TurnDirection.LEFT)))
					{
						GameMaster.playerMovement.PushStart(transform.position);
						activated = true;
					}
				}
				else
				{
					if(InputMaster.DownKeyActivate && GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.PUSH_PULL)
					{
						GameMaster.playerMovement.PushEnd();
						activated = false;
					}
				}
			}
		}
	}

	void FixedUpdate()
	{
		if(controller.enabled)
		{
			// TAKE PHYSICS INTO HAND:
			
			velocity.y -= gravity * Time.deltaTime;
			
			// Upward velocity is discarded, so gravity only ever pulls the block down.
			if(velocity.y > 0)
			{
				velocity.y = 0;
			}

			if(activated)
			{
				velocity.x = GameMaster.playerMovement.velocity.x;
			}
			else
			{
				velocity.x = 0;

				pushRock.volume = Mathf.Lerp(pushRock.volume, 0, 0.2f);
			}
			
			Vector3 oldPos = transform.position;

			controller.Move(velocity * Time.deltaTime);

			Vector3 pos = transform.parent.position;
			pos.z = 0;
			transform.parent.position = pos;
			
			// Velocity is recomputed from the actual displacement, so a wall or the floor cancels
			// the blocked part; moving 0.02 in a 0.02 s step gives 1.
			velocity = (transform.position - oldPos) / Time.deltaTime;


			if(activated)
			{
				Vector3 playerPos = GameMaster.player.transform.position;
				{
					// A player left of the block is kept one unit to its left with pushDelta 1; on
					// the right side it is kept one unit right with -1.
					if(GameMaster.player.transform.position.x < this.gameObject.transform.position.x)
					{
						playerPos.x = this.gameObject.transform.position.x - 1;
						GameMaster.playerAnimations.pushDelta = 1;
					}
					else
					{
						playerPos.x = this.gameObject.transform.position.x + 1;
						GameMaster.playerAnimations.pushDelta = -1;
					}
				}
				GameMaster.player.transform.position = playerPos;

				if(velocity.x > 0.1f || velocity.x < -0.1f)
				{
					pushRock.volume = 1;
					// Near level, the block jitters between -0.5 and 0.5 degrees. Tilted between 2
					// and 180 degrees, the range -0.5 to 0 tips it back; tilted the other way, the
					// range 0 to 0.5 does.
					if(transform.rotation.eulerAngles.z < 2.0f || transform.rotation.eulerAngles.z > 358.0f)
					{
						transform.parent.RotateAround(transform.parent.position, Vector3.forward, -0.5f + Random.value * 1.0f);
					}
					else if(transform.rotation.eulerAngles.z < 180.0f)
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
				
			}
			

			// CHECK IF IT'S IN PERSPECTIVE:

			Vector3 ray1 = transform.parent.position;
			ray1.x += controller.radius/2.0f;

			Vector3 ray2 = transform.parent.position;
			ray2.x -= controller.radius/2f;

			// Casts two rays half a radius either side of centre, each a third of the controller
			// height long; if either finds nothing, the block is over a gap.
			if(!Physics.Raycast(ray1, Vector3.down, controller.height/3f) 
			|| !Physics.Raycast(ray2, Vector3.down, controller.height/3f))
			{ //in gap
				//quit pushing
				controller.enabled = false;
				// Swaps the controller for a convex MeshCollider and a non-kinematic rigidbody
				// carrying the last velocity. isEnabled stays false afterwards, so the block
				// cannot be pushed again.
				colliderMesh.RecalculateBounds();
				MeshCollider collider = transform.parent.gameObject.AddComponent<MeshCollider>();
				collider.sharedMesh = colliderMesh;
				collider.convex = true;
				transform.parent.GetComponent<Rigidbody>().isKinematic = false;
				transform.parent.GetComponent<Rigidbody>().useGravity = true;
				transform.parent.GetComponent<Rigidbody>().velocity = velocity;

				if(activated)
				{
					GameMaster.playerMovement.PushEnd();
					activated = false;
				}

				this.isEnabled = false;

				onRange = false;
			}

		}
	}

	void OnTriggerEnter(Collider collider)
	{
		if(collider == GameMaster.player.GetComponent<Collider>())
		{
			onRange = true;
		}
	}

	void OnTriggerExit(Collider collider)
	{
		if(collider == GameMaster.player.GetComponent<Collider>())
		{
			onRange = false;
		}
	}



    void OnDisable()
    {
        particles1.GetComponent<ParticleSystem>().emissionRate = 0;
        particles2.GetComponent<ParticleSystem>().emissionRate = 0;
    }

}
