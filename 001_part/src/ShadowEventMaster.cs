/*
 * While arePursuing is set and time isn't paused, seconds spent outside hiding spots raise a
 * static shadow state at most one level per frame, from NONE to DYING. Hiding for hideRecoverTime
 * zeroes that timer, and with positive thresholds the state then steps back down a level per
 * frame. Each change calls ShadowEventParticles.SetState, which reads the static state; DYING also
 * starts the respawn sequence in Die.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShadowEventMaster : Activable {
	public enum ShadowState { NONE, LOW, MEDIUM, HIGH, DYING }
	/// <summary>
	/// Static, so ShadowEventParticles can read the current level.
	/// </summary>
	public static ShadowState state;
	[Tooltip("The position the player will be sent to one he dies.")]
	public GameObject respawnPosition;

	/// <summary>
	/// These thresholds are compared with the exposure timer and must rise from low to death for
	/// the state to climb through every level.
	/// </summary>
	[Tooltip("Time in seconds it changes from None to Low.")]
	public float shadowTreshholdLow;
	[Tooltip("Time in seconds it changes from Low to Medium.")]
	public float shadowTreshholdMedium;
	[Tooltip("Time in seconds it changes from Medium to High.")]
	public float shadowTreshholdHigh;
	[Tooltip("Time in seconds it takes for the player to die.")]
	public float shadowTreshholdDeath;
	public float hideRecoverTime = 1.0f;
	
	private float timeWithoutHiding;

	public static bool arePursuing;
	public static bool isHiding;
	/// <summary>
	/// Zeroed on any frame outside a hiding spot, so recovery needs unbroken hiding.
	/// </summary>
	private float timeHidden;

	[Tooltip("The object with the Shadow Event Particles script.")]
	public ShadowEventParticles shadowEventParticles;
	
	void Awake(){
		state = ShadowState.NONE;
		arePursuing = isHiding = false;
	}

	void Update(){
	
		if (arePursuing) {
			if (TimeStopObject.isPaused) {
				return;
			}
	
			if (isHiding) {
				timeHidden += Time.deltaTime;
				// With hideRecoverTime 1, after one second of unbroken hiding the exposure timer
				// is zeroed on each frame the player stays hidden.
				if (timeHidden >= hideRecoverTime) {
					timeWithoutHiding = 0.0f;	
				}
			} else {
				timeWithoutHiding += Time.deltaTime;
				timeHidden = 0.0f;
			}

			if (state == ShadowState.NONE) {
				if (timeWithoutHiding > shadowTreshholdLow) {
					state = ShadowState.LOW;
					shadowEventParticles.SetState();
					InputMaster.CtrlVibrate(0.2f, 3);
				}
			} else if (state == ShadowState.LOW) {
				// The timer only grows or is zeroed, so this drop happens only after a hiding
				// reset.
				if (timeWithoutHiding < shadowTreshholdLow) {
					state = ShadowState.NONE;
					shadowEventParticles.SetState();
				} else if (timeWithoutHiding > shadowTreshholdMedium) {
					state = ShadowState.MEDIUM;
					shadowEventParticles.SetState();
					InputMaster.CtrlVibrate(0.4f, 3);
				}
			} else if (state == ShadowState.MEDIUM) {
				if (timeWithoutHiding < shadowTreshholdMedium) {
					state = ShadowState.LOW;
					shadowEventParticles.SetState();
				} else if (timeWithoutHiding > shadowTreshholdHigh) {
					state = ShadowState.HIGH;
					shadowEventParticles.SetState();
					InputMaster.CtrlVibrate(0.6f, 3);
				}
			} else if (state == ShadowState.HIGH) {
				if (timeWithoutHiding < shadowTreshholdHigh) {
					state = ShadowState.MEDIUM;
					shadowEventParticles.SetState();
				} else if (timeWithoutHiding > shadowTreshholdDeath) {
					// DYING has no branch of its own, so the state holds until Die resets it.
					state = ShadowState.DYING;
					InputMaster.CtrlVibrate(1.0f, 2);
					StartCoroutine(Die());
					shadowEventParticles.SetState();
				}
			}
		} else if (state != ShadowState.NONE) {
			// Pursuit switched off: the shadows and their timer go back to none.
			timeWithoutHiding = 0.0f;
			state = ShadowState.NONE;
			shadowEventParticles.SetState();
		}
	}
	
	/// <summary>
	/// Timeline in seconds: control locks at 0, the fade-out starts at 1.5, the player moves to the
	/// respawn point at 2.0 with timer and state reset, and the fade-in starts one second later.
	/// </summary>
	private IEnumerator Die() {
		GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.CONTROL_LOCKED);
		
		yield return new WaitForSeconds(1.5f);
		GameMaster.screenFade.FadeOut(0.5f, Color.black);
		
		yield return new WaitForSeconds(0.5f);
		GameMaster.player.transform.position = respawnPosition.transform.position;
		timeWithoutHiding = 0.0f;
		
		state = ShadowState.NONE;
		shadowEventParticles.SetState();
		
		GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.STANDING);
		GameMaster.playerAnimations.Turn(PlayerAnimations.TurnDirection.RIGHT);
		yield return new WaitForSeconds(1.0f);
		GameMaster.screenFade.FadeIn(2.0f, Color.black);
		yield return new WaitForSeconds(1.0f);
		yield break;
	}
	
	/// <summary>
	/// Activate and the player entering this trigger both flip pursuit.
	/// </summary>
	public override void Activate (){
		arePursuing = !arePursuing;
	}

	void OnTriggerEnter(Collider collider){
		if (collider == GameMaster.player.GetComponent<Collider>()) {
			arePursuing = !arePursuing;
		}
	}
}
