using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Functionality for the Puzzle Buttons at the Desert.
/// </summary>
public class DesertButtonBehaviour : Activable {
	private Vector3 buttonRoot;
	public DesertDoorSandBehaviour door;
	
	void Awake(){
		buttonRoot = transform.position;
	}

	/// <summary>
	/// The door is notified on every activation, so repeated presses of one button also count.
	/// </summary>
	public override void Activate (){
		StartCoroutine (LowerButton ());
		door.Notify ();
	}

	private IEnumerator LowerButton(){
		const float ANIMATION_TIME = 1.0f;

		Vector3 newPosition = buttonRoot;
		newPosition.y -= 0.1f; // Lowers button by 10 centimeters
		float weight = 0.0f;

		// Counts time down from 1 to 0 so the cosine curve goes from 0 to 1 weight.
		for (float time = ANIMATION_TIME; time > 0.0f; time -= Time.deltaTime) {
			// At time 1 weight is 0, at 0.5 it is 0.5, near 0 it approaches 1.
			weight = 0.5f + Mathf.Cos (time * Mathf.PI) / 2.0f; // Ease In-Out on the lerp
			gameObject.transform.position = Vector3.Lerp (buttonRoot, newPosition, weight);
			yield return null;
		}
		yield break;
	}
}
