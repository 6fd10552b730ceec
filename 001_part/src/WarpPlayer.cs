/*
 * Teleports the player to warpDestination behind a half-second white fade out and in. The ambient
 * light changes and the camera resets while the screen is covered.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WarpPlayer : MonoBehaviour {

	public GameObject warpDestination;
	/// <summary>
	/// Static, so a running warp blocks every WarpPlayer trigger until its fade-in ends.
	/// </summary>
	static bool beingActivated;
	public Color newAmbientColor;
    
    IEnumerator FadeWarp()
    {
		beingActivated = true;

    	GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.CONTROL_LOCKED);

		GameMaster.screenFade.FadeOut(0.5f, Color.white);
		yield return new WaitForSeconds(0.5f);

		RenderSettings.ambientLight = newAmbientColor;

		// The move waits for the fade-out so the jump is hidden, and STANDING is restored before
		// the fade-in begins.
		GameMaster.player.transform.position = warpDestination.transform.position;
		GameMaster.mainCamera.GetComponent<CameraControl>().CameraReset();
		
		GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.STANDING);
		GameMaster.screenFade.FadeIn(0.5f, Color.white);
		yield return new WaitForSeconds(0.5f);

		beingActivated = false;
	}
	
	
	void OnTriggerStay(Collider collider)
	{
		if(InputMaster.DownKeyActivate || InputMaster.HoldKeyUp)
		{
			// Warping needs the player in the trigger, standing with controls on, and no warp already
			// running.
			if(collider == GameMaster.player.GetComponent<Collider>() && !beingActivated && GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.STANDING && PlayerMovement.controlsEnabled)
			{
				StartCoroutine(FadeWarp());
			}
		}
	}
}
