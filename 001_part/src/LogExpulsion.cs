/*
 * Activate makes each child rigidbody dynamic and sets its velocity directly to force.
 */
using UnityEngine;

public class LogExpulsion : Activable {
	public Vector3 force;
	
	public override void Activate (){
		Rigidbody[] rbodies = GetComponentsInChildren<Rigidbody> ();
		foreach (Rigidbody rbody in rbodies) {
			rbody.isKinematic = false;
			rbody.velocity = force;
		}
	}
}
