/*
 * Any collider entering starts a fading load of sceneName, locks the player's controls and
 * disables this trigger so it fires once.
 */
using UnityEngine;

public class SceneTransitionTrigger : MonoBehaviour {

	public string sceneName;
	public Color fadeColor;

	public float fadeOut = 2.0f;
	public float fadeIn = 2.0f;

	public bool fadeSound;

	void OnTriggerEnter()
	{
		GameMaster.LoadLevel(sceneName, fadeColor, fadeOut, fadeIn, fadeSound);
		GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.CONTROL_LOCKED_CONTINUE);

		gameObject.SetActive(false);
	}
}
