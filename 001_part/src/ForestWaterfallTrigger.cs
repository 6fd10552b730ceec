/*
 * Turns TimeStopActivate.stopEnabled off while the player's collider is inside this trigger and
 * back on when it leaves.
 */
using UnityEngine;

public class ForestWaterfallTrigger : MonoBehaviour {
	void OnTriggerEnter (Collider collider){
		if (collider == GameMaster.player.GetComponent<Collider>()) {
			TimeStopActivate.stopEnabled = false;
		}
	}

	void OnTriggerExit (Collider collider){
		if (collider == GameMaster.player.GetComponent<Collider>()) {
			TimeStopActivate.stopEnabled = true;
		}
	}
}
