/*
 * Lets the player mount a ladder from below or above while holding up or down, and dismounts them
 * once their feet pass a pivot. Awake reads the heights of two child markers and their grab-point
 * children, then destroys the markers. OnTriggerStay mounts a standing player and releases a
 * climbing one. After a release it stays disabled until up and down are both let go.
 */
using UnityEngine;

public class LadderActivation : MonoBehaviour
{

    /// <summary>
    /// World Y heights: the pivots mark where climbing ends, and the grab points mark where the
    /// player is placed on mounting.
    /// </summary>
    float upPivot, upGrabPoint, downPivot, downGrabPoint;

	[Tooltip("Top grap point offset.")]
	public float topOffset;
	[Tooltip("Bottom grap point offset.")]
	public float bottomOffset;
	[Tooltip("Distance from Z the player will snap to.")]
	public float zOffset;

	bool isEnabled = true;

    void Awake()
    {
        Transform ladder_top = transform.GetChild(0);
        Transform ladder_bot = transform.GetChild(1);

        // Children 0 and 1 may be placed in either order; the higher one supplies the up values.
        if (ladder_top.position.y < ladder_bot.position.y)
        {
			upPivot = ladder_bot.position.y;
			upGrabPoint = ladder_bot.GetChild(0).position.y;

			downPivot = ladder_top.position.y;
			downGrabPoint = ladder_top.GetChild(0).position.y;
        }
        else
        {
			upPivot = ladder_top.position.y;
			upGrabPoint = ladder_top.GetChild(0).position.y;

			downPivot = ladder_bot.position.y;
			downGrabPoint = ladder_bot.GetChild(0).position.y;
        }
		Destroy(ladder_top.GetChild(0).gameObject);
		Destroy(ladder_bot.GetChild(0).gameObject);
		Destroy(ladder_top.gameObject);
		Destroy(ladder_bot.gameObject);
        
    }

    void OnTriggerStay(Collider collider)
    {
		if(isEnabled){
			if (InputMaster.HoldKeyUp || InputMaster.HoldKeyDown)
			{
				if(collider == GameMaster.player.GetComponent<Collider>()  && GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.STANDING)
				{
					if(GameMaster.player.transform.position.y < transform.position.y && InputMaster.HoldKeyUp)
					{
						Vector3 climbPoint = transform.position;
						// Centres the player half a collider height above the bottom grab point;
						// grab point 1, height 2 and bottomOffset 0 give y = 2.
						climbPoint.y = downGrabPoint + (GameMaster.player.GetComponent<Collider>().bounds.size.y/2f) + bottomOffset;
						climbPoint.z += zOffset;
						GameMaster.playerMovement.ClimbLadder(climbPoint);
					}
					else if(GameMaster.player.transform.position.y > transform.position.y && InputMaster.HoldKeyDown)
					{
						Vector3 climbPoint = transform.position;
						climbPoint.y = upGrabPoint - (GameMaster.player.GetComponent<Collider>().bounds.size.y/2f) + topOffset + 0.02f;
						climbPoint.z += zOffset;
						GameMaster.playerMovement.ClimbLadder(climbPoint);
					}
				}
			}
			
			if(GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.CLIMBING_LADDER
				|| GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.CLIMBING_LADDER_MID)
			{
				// Feet height is the player's centre minus half the controller height, compared
				// against both pivots.
				if(GameMaster.player.transform.position.y - GameMaster.playerMovement.controller.height/2.0f > upPivot ||
					GameMaster.player.transform.position.y - GameMaster.playerMovement.controller.height/2.0f < downPivot)
				{
					isEnabled = false; //avoid messing with multiple ladders at the same time.

					Vector3 leavePoint = GameMaster.player.transform.position;
					leavePoint.z = 0;

					GameMaster.playerMovement.LeaveLadder(leavePoint);
				}
			}
		}
		else
		{
			if(!InputMaster.HoldKeyUp && !InputMaster.HoldKeyDown)
			{
				isEnabled = true;
			}
		}

    }
}
