/*
 * Puts the player in the SINKING state at an eighth of full speed while inside this trigger
 * (fullSpeed 8 gives 1), and restores STANDING and full speed on exit.
 */
using UnityEngine;

public class DesertSandSinkEvent : MonoBehaviour{

	void OnTriggerEnter(Collider other)
	{
		if (other == GameMaster.player.GetComponent<Collider>())
		{
			GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.SINKING);
			GameMaster.playerMovement.speed = GameMaster.playerMovement.fullSpeed / 8;
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other == GameMaster.player.GetComponent<Collider>())
		{
			GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.STANDING);
			GameMaster.playerMovement.speed = GameMaster.playerMovement.fullSpeed;
		}
	}
}
