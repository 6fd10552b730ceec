/*
 * While pursuit is on, staying in this trigger marks the player hidden; leaving clears the flag
 * whether or not pursuit is on.
 */
using UnityEngine;

public class ShadowEventHiding : MonoBehaviour {
	void OnTriggerStay(Collider collider){
		if (collider == GameMaster.player.GetComponent<Collider>() && ShadowEventMaster.arePursuing)
			ShadowEventMaster.isHiding = true;
	}

	void OnTriggerExit(Collider collider){
		if (collider == GameMaster.player.GetComponent<Collider>())
			ShadowEventMaster.isHiding = false;
	}
}
