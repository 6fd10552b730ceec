/*
 * Warps the player to a destination behind a colour fade when the player enters the trigger while
 * standing. Control is locked during the fade-out, the player is moved at 0.5 s, and the standing
 * state and camera are restored at 1 s, before the fade-in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MountainDesertWarp : MonoBehaviour
{

    public GameObject warpDestination;
    public Color color;

    /// <summary>
    /// Static, so while any instance's warp is running, every instance ignores new entries.
    /// </summary>
    private static bool beingActivated;
    private IEnumerator FadeWarp()
    {
        beingActivated = true;
        GameMaster.screenFade.FadeOut(0.5f, color);
        GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.CONTROL_LOCKED_CONTINUE);
		yield return new WaitForSeconds(0.5f);
        GameMaster.player.transform.position = warpDestination.transform.position;
        yield return new WaitForSeconds(0.5f);
		GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.STANDING);
        GameMaster.mainCamera.GetComponent<CameraControl>().CameraReset();
		GameMaster.screenFade.FadeIn(0.5f, color);
		yield return new WaitForSeconds(0.5f);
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
