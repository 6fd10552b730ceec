/*
 * Runs an overlay puzzle that the player opens with the activate key while inside this object's
 * trigger: static pieces, eye sprites and map particles fade in and player control is locked. Left
 * and right move the highlight among eyes, up opens and down closes the highlighted eye, and
 * activate again fades everything out and restores control. Update sets moving before starting
 * each coroutine and the coroutine clears it at the end, so one fade runs at a time and input
 * waits for it. Toggling an eye flips its campfires, shadows and walls and its particle emission.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ForestPuzzle : MonoBehaviour {
	
	/// <summary>
	/// Right stops at index 2, so navigation covers indices 0 to 2.
	/// </summary>
	public ForestPuzzleEyes[] eyes;
	/// <summary>
	/// Awake highlights this index, so its inspector value sets the starting selection.
	/// </summary>
	public int currentEye;

	public GameObject[] staticPieces;

	public GameObject[] mapParticles;
	/// <summary>
	/// Emission rate given back to a stopped particle system when an eye toggle switches it on.
	/// </summary>
	public float particleEmissionRate;

	bool activated;
	/// <summary>
	/// Set while a fade coroutine runs; Update ignores input until the coroutine clears it.
	/// </summary>
	bool moving;
	bool onRange;

	public AudioClip[] selectionSound;
	public AudioClip[] eyeOpen;
	public AudioClip[] eyeClose;

	/// <summary>
	/// Holds the staticPieces sprites, collected once in Awake for the fade loops.
	/// </summary>
	System.Collections.ArrayList sprites;

	void Awake() {
		// Everything starts at alpha 0, with the selected eye tinted white and the rest 0.7 grey;
		// later fades change only alpha, so the highlight survives.
		foreach (ForestPuzzleEyes eye in eyes) {
			if (eyes[currentEye] == eye) {
				eye.eye.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
				eye.eyeClosed.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
				continue;
			}
			eye.eye.color = new Color(0.7f, 0.7f, 0.7f, 0.0f);
			eye.eyeClosed.color = new Color(0.7f, 0.7f, 0.7f, 0.0f);
		}

		foreach (GameObject particle in mapParticles) {
			particle.GetComponent<ParticleSystem> ().GetComponent<Renderer>().material.SetColor("_TintColor", new Color(1.0f, 1.0f, 1.0f, 0.0f));
		}

		sprites = new System.Collections.ArrayList();
		foreach (GameObject piece in staticPieces) {
			tk2dSprite sprite = piece.GetComponent<tk2dSprite>();
			sprite.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			sprites.Add(sprite);
		}
	}

	void Update() {
		// Closed and idle: only the activate key pressed while in range opens the overlay.
		if (!activated && !moving) {
			if (onRange && InputMaster.DownKeyActivate) {
				activated = true;
				moving = true;
				StartCoroutine(ActivatePuzzle());
			}
		} else if (!moving) {
			if (InputMaster.DownKeyRight) {
				if (currentEye < 2) {
					if (selectionSound.Length > 0)
						AudioSource.PlayClipAtPoint(selectionSound[Random.Range(0, selectionSound.Length)], transform.position);
					// The new colour keeps the sprite's current alpha, so moving the highlight
					// neither shows nor hides it.
					eyes[currentEye].eye.color = new Color(0.7f, 0.7f, 0.7f, eyes[currentEye].eye.color.a);
					eyes[currentEye].eyeClosed.color = new Color(0.7f, 0.7f, 0.7f, eyes[currentEye].eyeClosed.color.a);
					currentEye += 1;
					eyes[currentEye].eye.color = new Color(1.0f, 1.0f, 1.0f, eyes[currentEye].eye.color.a);
					eyes[currentEye].eyeClosed.color = new Color(1.0f, 1.0f, 1.0f, eyes[currentEye].eyeClosed.color.a);
				}
			} else {
				if (InputMaster.DownKeyLeft && currentEye > 0) {
					if (selectionSound.Length > 0)
						AudioSource.PlayClipAtPoint(selectionSound[Random.Range(0, selectionSound.Length)], transform.position);
					eyes[currentEye].eye.color = new Color(0.7f, 0.7f, 0.7f, eyes[currentEye].eye.color.a);
					eyes[currentEye].eyeClosed.color = new Color(0.7f, 0.7f, 0.7f, eyes[currentEye].eyeClosed.color.a);
					currentEye -= 1;
					eyes[currentEye].eye.color = new Color(1.0f, 1.0f, 1.0f, eyes[currentEye].eye.color.a);
					eyes[currentEye].eyeClosed.color = new Color(1.0f, 1.0f, 1.0f, eyes[currentEye].eyeClosed.color.a);
				}
			}

			// The open flag flips at once, so up and down act only when they would change the
			// eye's state.
			if (InputMaster.DownKeyUp && !eyes[currentEye].open) {
				eyes[currentEye].open = true;
				moving = true;
				StartCoroutine(OpenEye(eyes[currentEye]));
			} else {
				if (InputMaster.DownKeyDown && eyes[currentEye].open) {
					eyes[currentEye].open = false;
					moving = true;
					StartCoroutine(CloseEye(eyes[currentEye]));
				}
			}

			// Pressing activate again closes the overlay, but not in the frame an eye change starts, or
			// the eye's coroutine would clear moving before the fade ends.
			if (!moving && InputMaster.DownKeyActivate) {
				activated = false;
				moving = true;
				StartCoroutine(DeactivatePuzzle());
			}
		}
	}

	/// <summary>
	/// Control stays locked until DeactivatePuzzle restores STANDING. Progress rises by deltaTime
	/// per frame and is clamped to land exactly on 1, so the fade-in takes about one second.
	/// </summary>
	private IEnumerator ActivatePuzzle() {
		GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.CONTROL_LOCKED);

		float progress = 0.0f;
		while (progress < 1.0f) {
			progress += Mathf.Min(Time.deltaTime, 1.0f - progress);
			yield return null;
			foreach (tk2dSprite sprite in sprites) {
				sprite.color = new Color(1.0f, 1.0f, 1.0f, progress);
			}
			foreach (ForestPuzzleEyes eye in eyes) {
				// Closed-eye sprites always fade, but the open-eye sprite fades only for open
				// eyes; closed ones keep it at alpha 0.
				if (eye.open)
					eye.eye.color = new Color(eye.eye.color.r, eye.eye.color.g, eye.eye.color.b, progress);
				eye.eyeClosed.color = new Color(eye.eyeClosed.color.r, eye.eyeClosed.color.g, eye.eyeClosed.color.b, progress);
			}
			foreach (GameObject particles in mapParticles) {
				particles.GetComponent<ParticleSystem> ().GetComponent<Renderer>().material.SetColor("_TintColor", new Color(0.8f, 0.8f, 0.8f, progress / 2.0f));
			}
		}

		moving = false;
	}

	/// <summary>
	/// Mirrors ActivatePuzzle from 1 down to 0. If activated is true at the top of an iteration,
	/// the loop stops early, but moving is still cleared and STANDING restored.
	/// </summary>
	private IEnumerator DeactivatePuzzle() {
		float progress = 1.0f;
		while (progress > 0.0f) {
			if (activated) break;
			progress -= Mathf.Min(Time.deltaTime, progress);
			yield return null;
			foreach (tk2dSprite sprite in sprites) {
				sprite.color = new Color(1.0f, 1.0f, 1.0f, progress);
			}
			foreach (ForestPuzzleEyes eye in eyes) {
				if (eye.open)
					eye.eye.color = new Color(eye.eye.color.r, eye.eye.color.g, eye.eye.color.b, progress);
				eye.eyeClosed.color = new Color(eye.eyeClosed.color.r, eye.eyeClosed.color.g, eye.eyeClosed.color.b, progress);
			}
			foreach (GameObject particles in mapParticles) {
				particles.GetComponent<ParticleSystem> ().GetComponent<Renderer>().material.SetColor("_TintColor", new Color(0.8f, 0.8f, 0.8f, progress / 2.0f));
			}
		}

		moving = false;

		GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.STANDING);
	}

	/// <summary>
	/// Each listed object and particle system is toggled from its current state instead of being
	/// set to a fixed one, so CloseEye's identical toggles undo these. An emitting system drops to
	/// 0 and a stopped one gets particleEmissionRate.
	/// </summary>
	private IEnumerator OpenEye(ForestPuzzleEyes eye) {
		foreach (GameObject campfire in eye.campfires) {
			campfire.SetActive(!campfire.activeInHierarchy);
		}

		foreach (GameObject shadow in eye.shadows) {
			shadow.SetActive(!shadow.activeInHierarchy);
		}

		foreach (GameObject wall in eye.walls) {
			wall.SetActive(!wall.activeInHierarchy);
		}

		foreach (GameObject particles in eye.mapParticles) {
			if (particles.GetComponent<ParticleSystem>().emissionRate > 0) {
				particles.GetComponent<ParticleSystem>().emissionRate = 0;
			} else {
				particles.GetComponent<ParticleSystem>().emissionRate = particleEmissionRate;
			}
		}

		foreach (GameObject particles in eye.gameMapParticles) {
			if (particles.GetComponent<ParticleSystem>().emissionRate > 0) {
				particles.GetComponent<ParticleSystem>().emissionRate = 0;
			} else {
				particles.GetComponent<ParticleSystem>().emissionRate = particleEmissionRate;
			}
		}

		float progress = 0.0f;
		if (eyeOpen.Length > 0)
			AudioSource.PlayClipAtPoint(eyeOpen[Random.Range(0, eyeOpen.Length)], transform.position);
		
		while (progress < 1.0f) {
			// Uses twice deltaTime, so the eye sprite fades in over about half a second.
			progress += Mathf.Min(Time.deltaTime * 2, 1.0f - progress);
			yield return null;
			eye.eye.color = new Color(1.0f, 1.0f, 1.0f, progress);
		}

		moving = false;
	}

	/// <summary>
	/// Applies the same toggles as OpenEye, which reverses them, then fades the eye sprite from 1
	/// to 0 over about half a second.
	/// </summary>
	private IEnumerator CloseEye(ForestPuzzleEyes eye) {
		foreach (GameObject campfire in eye.campfires) {
			campfire.SetActive(!campfire.activeInHierarchy);
		}

		foreach (GameObject shadow in eye.shadows) {
			shadow.SetActive(!shadow.activeInHierarchy);
		}

		foreach (GameObject wall in eye.walls) {
			wall.SetActive(!wall.activeInHierarchy);
		}

		foreach (GameObject particles in eye.mapParticles) {
			if (particles.GetComponent<ParticleSystem>().emissionRate > 0) {
				particles.GetComponent<ParticleSystem>().emissionRate = 0;
			} else {
				particles.GetComponent<ParticleSystem>().emissionRate = particleEmissionRate;
			}
		}

		foreach (GameObject particles in eye.gameMapParticles) {
			if (particles.GetComponent<ParticleSystem>().emissionRate > 0) {
				particles.GetComponent<ParticleSystem>().emissionRate = 0;
			} else {
				particles.GetComponent<ParticleSystem>().emissionRate = particleEmissionRate;
			}
		}

		float progress = 1.0f;
		if (eyeClose.Length > 0)
			AudioSource.PlayClipAtPoint(eyeClose[Random.Range(0, eyeClose.Length)], transform.position);
		
		while (progress > 0.0f) {
			progress -= Mathf.Min(Time.deltaTime * 2, progress);
			yield return null;
			eye.eye.color = new Color(1.0f, 1.0f, 1.0f, progress);
		}

		moving = false;
	}

	private void OnTriggerEnter(Collider collider) {
		if (collider == GameMaster.player.GetComponent<Collider>()) {
			onRange = true;
		}
	}

	private void OnTriggerExit(Collider collider) {
		if (collider == GameMaster.player.GetComponent<Collider>()) {
			onRange = false;
		}
	}
	
	
	/// <summary>
	/// Holds one eye's sprites, its open flag, and the scene objects and particle systems its
	/// toggle flips; it is serializable so the inspector can fill the array.
	/// </summary>
	[System.Serializable]
	public class ForestPuzzleEyes {
		public tk2dSprite eye;
		public tk2dSprite eyeClosed;
		public bool open;
		public GameObject[] campfires;
		public GameObject[] walls;
		public GameObject[] shadows;
		public GameObject[] mapParticles;
		public GameObject[] gameMapParticles;
	}
}
