/*
 * Each Activate cross-fades to the other sway clip, starting with corpo_balancando_esq, and blends
 * over the target clip's whole length.
 */
using UnityEngine;

/// <summary>
/// Animates the corpses that hang at the Cemetery.
/// </summary>
public class CorpsesAnimation : Activable {
	Animation corpseAnimation;
	bool right;
	
	void Awake(){
		corpseAnimation = GetComponent<Animation>();
		right = true;
	}

	public override void Activate (){
		if (right) {
			corpseAnimation.CrossFade("corpo_balancando_esq", corpseAnimation["corpo_balancando_esq"].length);
		} else {
			corpseAnimation.CrossFade("corpo_balancando_dir", corpseAnimation["corpo_balancando_dir"].length);
		}
		right = !right;
	}
}
