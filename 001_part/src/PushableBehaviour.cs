/*
 * On any collision, silences the push sound and plays the fall clip if the impact speed exceeds 3.
 */
using UnityEngine;

public class PushableBehaviour : MonoBehaviour {
	
	public AudioSource pushRock;
	public AudioClip fallSound;

	void Awake()
	{

	}

	void FixedUpdate()
	{
	}

	void OnCollisionEnter(Collision collision)
	{
		if(collision.relativeVelocity.magnitude > 3.0f)
		{
			AudioSource.PlayClipAtPoint(fallSound, transform.position);
		}

		pushRock.volume = 0;
	}
}
