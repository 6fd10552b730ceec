/*
 * Plays a timed door-opening sequence when activated. It plays a sound and the chain animation and
 * hides the eyeballs, then after one second it stops child particles and fades chains, shadow and
 * material out over two seconds before disabling the door.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DoorActivation : Activable {

	public AudioClip activationClip;
	public GameObject chains;
	public GameObject shadow;
	public GameObject[] eyeBalls;
	public Material material;
	
	public override void Activate()
	{
		StartCoroutine(ActivateDoor());
	}

	IEnumerator ActivateDoor()
	{
		tk2dSpriteAnimator animator = chains.GetComponent<tk2dSpriteAnimator>();
		
		AudioSource.PlayClipAtPoint(activationClip, this.transform.position);
		animator.Play("doorEyeClose");

		foreach(GameObject eyeBall in eyeBalls){
			eyeBall.SetActive(false);
		}

		yield return new WaitForSeconds(1);



		// Zero emission stops new particles while those already emitted live out their lifetimes.
		foreach (ParticleSystem particles in GetComponentsInChildren<ParticleSystem>())
				particles.emissionRate = 0;

		tk2dSprite chainsSprite = chains.GetComponent<tk2dSprite>();
		tk2dSprite shadowSprite = shadow.GetComponent<tk2dSprite>();

        // fade counts down in seconds, and halving it gives alpha 1 to 0; 0.5 s in gives alpha
        // 0.75.
        float fade = 2;
        while (fade > 0)
        {
            fade -= Time.deltaTime;
            material.color = new Color(1, 1, 1, fade / 2);
            chainsSprite.color = new Color(1, 1, 1, fade / 2);
			shadowSprite.color = new Color(1, 1, 1, fade / 2);
            yield return null;
        }

		chains.SetActive(false);
		// The material is set back to opaque, while chains and this object are deactivated; the
		// shadow object stays active.
		material.color = new Color(1,1,1,1);
		gameObject.SetActive(false);
	}

}
