using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Touching this fades the screen, walks the player on into the trigger, and moves the player to
/// the destination.
/// </summary>
public class TouchWarpTrigger : MonoBehaviour
{

    public GameObject warpDestination;
    public Color color;

    /// <summary>
    /// Static, so one warp blocks every other touch warp until the player is standing again.
    /// </summary>
    private static bool beingActivated;
    private IEnumerator FadeWarp()
    {
		beingActivated = true;
		GameMaster.screenFade.FadeOut(0.5f, color);
		// Forced input points toward the trigger's x, so the player keeps walking in during the
		// fade.
		if (GameMaster.player.transform.position.x > transform.position.x)
		{
			GameMaster.playerMovement.ForceInput(true, false, false, false);
		}
		else
		{
			GameMaster.playerMovement.ForceInput(false, true, false, false);
		}
		yield return new WaitForSeconds(0.5f);
		// Moved after the 0.5s fade-out, while the screen is covered; the camera is reset to skip
		// its pan.
		GameMaster.player.transform.position = warpDestination.transform.position;
		GameMaster.mainCamera.GetComponent<CameraControl>().CameraReset();
		yield return new WaitForSeconds(0.5f);
		GameMaster.screenFade.FadeIn(0.5f, color);
		yield return new WaitForSeconds(0.5f);
        GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.STANDING);
        beingActivated = false;
	}

    void OnTriggerEnter(Collider collider)
    {
		if (collider == GameMaster.player.GetComponent<Collider>() && !beingActivated && GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.STANDING)
        {
            StartCoroutine(FadeWarp());
        }

    }
}
