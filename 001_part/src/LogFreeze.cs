/*
 * Activate alternates between holding all child rigidbodies kinematic and releasing them with a
 * small downward push and the clip; the first call releases them.
 */
using UnityEngine;

public class LogFreeze : Activable {
	public AudioClip audioClip;
	
	bool isMoving;

	public override void Activate (){
		Rigidbody[] rbodies = GetComponentsInChildren<Rigidbody> ();
		
		if (isMoving) {
			foreach (Rigidbody rbody in rbodies) {
				rbody.isKinematic = true;
			}
			isMoving = false;
		} else {
			foreach (Rigidbody rbody in rbodies) {
				rbody.isKinematic = false;
				rbody.AddForce (new Vector3 (0f, -0.1f, 0f));
				AudioSource.PlayClipAtPoint (audioClip, rbody.position);
			}
			isMoving = true;
		}
	}
}
