/*
 * Holds the player on a ladder between two heights and ends a climb that passes either end. Awake
 * takes the heights from the first two children, the higher one as upPivot, and then destroys
 * them. While the player stays in the trigger, holding up or down while standing moves the player
 * onto the ladder. A climb that passes a pivot turns the player and disarms the check until both
 * keys are released.
 */
using UnityEngine;

public class DesertLadderActivation : MonoBehaviour
{

	private bool isEnabled = true;

	private float upPivot;
	private float downPivot;

	void Awake()
	{
		Transform upper = transform.GetChild(0);
		Transform lower = transform.GetChild(1);

		//setting pivots
		if (upper.position.y < lower.position.y)
		{
			upPivot = lower.position.y;
			downPivot = upper.position.y;
		}
		else
		{
			upPivot = upper.position.y;
			downPivot = lower.position.y;
		}
		//destroying collider children
		Destroy(upper.gameObject);
		Destroy(lower.gameObject);
	}

	void OnTriggerStay(Collider collider)
	{
		if (isEnabled)
		{
			#region block player
			//block player from moving past pivots
			if (InputMaster.HoldKeyUp || InputMaster.HoldKeyDown)
			{
				if (collider == GameMaster.player.GetComponent<Collider>() &&
					GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.STANDING)
				{
					// Skipped when the player is above the top and pressing up, or below the
					// bottom and pressing down, so it does not pull them back past the end they
					// are heading for.
					if (!(GameMaster.player.transform.position.y > upPivot && InputMaster.HoldKeyUp) &&
						!(GameMaster.player.transform.position.y < downPivot && InputMaster.HoldKeyDown))
					{
						// x comes from the ladder, z ends 1.3 beyond it, and y keeps the feet
						// (centre minus half the collider height) 0.1 inside the pivots: with
						// upPivot 5, height 2 and centre 6.5, the feet at 5.5 are too high, so y
						// becomes 5 + 1 - 0.1 = 5.9.
						Vector3 playerPos = transform.position;
						if (GameMaster.player.transform.position.y - (GameMaster.player.GetComponent<Collider>().bounds.size.y / 2) > upPivot)
						{
							playerPos.y = upPivot + (GameMaster.player.GetComponent<Collider>().bounds.size.y / 2) - 0.1f;
						}
						else if (GameMaster.player.transform.position.y - (GameMaster.player.GetComponent<Collider>().bounds.size.y / 2) < downPivot)
						{
							playerPos.y = downPivot + (GameMaster.player.GetComponent<Collider>().bounds.size.y / 2) + 0.1f;
						}
						else
						{
							playerPos.y = GameMaster.player.transform.position.y;
						}
						playerPos.z = playerPos.z + 1.3f;
						GameMaster.player.transform.position = playerPos;
					}
				}
			}
			#endregion

			//if climbing ladder and passes through, stop climbing
			if (GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.CLIMBING_LADDER ||
				GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.CLIMBING_LADDER_MID)
			{
				if (GameMaster.player.transform.position.y - (GameMaster.player.GetComponent<Collider>().bounds.size.y / 2) > upPivot ||
					GameMaster.player.transform.position.y - (GameMaster.player.GetComponent<Collider>().bounds.size.y / 2) < downPivot)
				{
					isEnabled = false; //catch double trigger
					GameMaster.playerAnimations.Turn(PlayerAnimations.TurnDirection.LAST_DIRECTION);
					GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.TURNING);
					Vector3 playerPos = GameMaster.player.transform.position;
					playerPos.z = 0;
					GameMaster.player.transform.position = playerPos;
				}
			}
		}
		else
		{
			//reset trigger
			if (!InputMaster.HoldKeyUp && !InputMaster.HoldKeyDown)
			{
				// Re-armed only by a later stay call made while neither up nor down is held.
				isEnabled = true;
			}
		}
	}
}
