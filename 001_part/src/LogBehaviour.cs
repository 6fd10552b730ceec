/*
 * When the player's collider enters and the log isn't frozen, every rigidbody under the parent is
 * released and pushed downward, the clip plays and this object deactivates; Activate toggles
 * frozen.
 */
using UnityEngine;

public class LogBehaviour : Activable {
	public AudioClip audioClip;
	
	bool isFrozen;
	
	void OnTriggerEnter(Collider collider){
		if (collider == GameMaster.player.GetComponent<Collider>() && !isFrozen) {
			Rigidbody[] rbodies = transform.parent.GetComponentsInChildren<Rigidbody> ();
			foreach (Rigidbody rbody in rbodies) {
				rbody.isKinematic = false;
				rbody.velocity = Vector3.zero;
				rbody.AddForceAtPosition (new Vector3 (0f, -9.8f, 0f), transform.position);
			}
			AudioSource.PlayClipAtPoint (audioClip, transform.position);
			gameObject.SetActive(false);
		}
		// Runs for any collider that enters, frozen or not.
		GetComponent<ParticleSystem>().Emit(10);
	}

	public override void Activate (){
		isFrozen = !isFrozen;
	}
}
