/*
 * When activated, snaps the block to its resting place, freezes its rigidbody, silences its audio
 * and plays the fall clip.
 */
using UnityEngine;

public class PushableSetInPlace : Activable {

	public GameObject restingPlace;
	public AudioClip fallSound;

	public override void Activate()
	{
		transform.position = restingPlace.transform.position;
		transform.rotation = restingPlace.transform.rotation;
		GetComponent<Rigidbody>().isKinematic = true;
		gameObject.GetComponent<AudioSource>().volume = 0;

		AudioSource.PlayClipAtPoint(fallSound, transform.position);
	}
}
