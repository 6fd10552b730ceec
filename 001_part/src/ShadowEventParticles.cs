/*
 * Presents the shadow pursuit through a swarm that trails the player, six particle groups, three
 * music layers, camera shake and a death object, all configured by SetState from
 * ShadowEventMaster.state. FixedUpdate moves the swarm each physics step with the speed and offset
 * that SetState chose, and while dying it also drags the death object toward the player. Nothing
 * moves while time is paused.
 */
using UnityEngine;

public class ShadowEventParticles : MonoBehaviour {
	public GameObject death;
	
	public GameObject particles1;
	public GameObject particles2;
	public GameObject particles3;
	public GameObject particles4;
	public GameObject particles5;
	public GameObject particles6;

	public AudioSource musicLow;
	public AudioSource musicMedium;
	public AudioSource musicHigh;

	/// <summary>
	/// Lerp factor per fixed step: 1 snaps onto the target, while 0.01 closes 1% of the gap. Awake
	/// overwrites the inspector value with 1.
	/// </summary>
	public float speed;

	private Vector3 distance;
	public Vector3 distanceLow;
	public Vector3 distanceMedium;
	public Vector3 distanceHigh;
	
	/// <summary>
	/// Radius of the random jitter added to the swarm's target each step.
	/// </summary>
	public float shakeIntensity;

	/// <summary>
	/// Set when DYING is applied; it lets FixedUpdate move the death object.
	/// </summary>
	private bool isDying;
	
	void Awake(){
		particles1.SetActive(false);
		particles2.SetActive(false);
		particles3.SetActive(false);
		particles4.SetActive(false);
		particles5.SetActive(false);
		particles6.SetActive(false);
		
		distance = distanceLow;
		speed = 1.0f;

		isDying = false;
	}

	void FixedUpdate(){
		if (TimeStopObject.isPaused) {
			return;
		}
	
		// The target is re-jittered every step, so the swarm keeps shaking around the player's
		// position plus distance.
		gameObject.transform.position = 
			Vector3.Lerp(gameObject.transform.position, GameMaster.player.transform.position + distance + Random.insideUnitSphere * shakeIntensity, speed);

		if (isDying) {
			// The death object keeps its own z and closes 3% of the gap to the player's x and y
			// each step.
			death.transform.position = Vector3.Lerp(death.transform.position, new Vector3(GameMaster.player.transform.position.x, GameMaster.player.transform.position.y, death.transform.position.z), 0.03f);
		}
	}
	
	public void SetState(){
		// NONE: everything is off, the music stops, shake is zero, and speed 1 snaps the swarm to
		// the low offset.
		if (ShadowEventMaster.state == ShadowEventMaster.ShadowState.NONE) {
			particles1.SetActive(false);
			particles2.SetActive(false);
			particles3.SetActive(false);
			particles4.SetActive(false);
			particles5.SetActive(false);
			particles6.SetActive(false);
			musicLow.Stop ();
			musicMedium.Stop ();
			musicHigh.Stop ();
			
			speed = 1.0f;
			distance = distanceLow;
			
			GameMaster.mainCamera.GetComponent<CameraControl>().shakeIntensity = 0;
			
			death.SetActive(false);

		} else if (ShadowEventMaster.state == ShadowEventMaster.ShadowState.LOW) {
			// Each level above NONE doubles particles1's emission (160, 320, 640), raises start
			// speeds, adds one music layer and increases follow speed and camera shake.
			particles1.SetActive(true);
			particles1.GetComponent<ParticleSystem>().emissionRate = 160;
			particles1.GetComponent<ParticleSystem>().startSpeed = 0.3f;
			particles2.SetActive(true);
			particles3.SetActive(true);
			particles3.GetComponent<ParticleSystem>().startSpeed = 1.0f;
			particles4.SetActive(false);
			particles5.SetActive(false);
			particles6.SetActive(false);
			musicLow.Play ();
			musicMedium.Stop ();
			musicHigh.Stop ();
			
			speed = 0.01f;
			distance = distanceLow;
			
			GameMaster.mainCamera.GetComponent<CameraControl>().shakeIntensity = 0.015f;
			
			death.SetActive(false);

		} else if (ShadowEventMaster.state == ShadowEventMaster.ShadowState.MEDIUM) {
			particles1.SetActive(true);
			particles1.GetComponent<ParticleSystem>().emissionRate = 320;
			particles1.GetComponent<ParticleSystem>().startSpeed = 0.8f;
			particles2.SetActive(true);
			particles3.SetActive(true);
			particles3.GetComponent<ParticleSystem>().startSpeed = 2.0f;
			particles4.SetActive(true);
			particles4.GetComponent<ParticleSystem>().startSpeed = 2.0f;
			particles5.SetActive(false);
			particles6.SetActive(false);
			musicLow.Play ();
			musicMedium.Play ();
			musicHigh.Stop ();
		
			speed = 0.02f;
			distance = distanceMedium;
			
			GameMaster.mainCamera.GetComponent<CameraControl>().shakeIntensity = 0.03f;
			
			death.SetActive(false);

		} else if (ShadowEventMaster.state == ShadowEventMaster.ShadowState.HIGH) {
			particles1.SetActive(true);
			particles1.GetComponent<ParticleSystem>().emissionRate = 640;
			particles1.GetComponent<ParticleSystem>().startSpeed = 1.6f;
			particles2.SetActive(true);
			particles3.SetActive(true);
			particles3.GetComponent<ParticleSystem>().startSpeed = 3.0f;
			particles4.SetActive(true);
			particles4.GetComponent<ParticleSystem>().startSpeed = 3.0f;
			particles5.SetActive(true);
			particles5.GetComponent<ParticleSystem>().startSpeed = 3.0f;
			particles6.SetActive(true);
			musicLow.Play ();
			musicMedium.Play ();
			musicHigh.Play ();
			
			speed = 0.05f;
			distance = distanceHigh;
			
			GameMaster.mainCamera.GetComponent<CameraControl>().shakeIntensity = 0.1f;
			
			death.SetActive(false);

		} else if (ShadowEventMaster.state == ShadowEventMaster.ShadowState.DYING) {
			// DYING turns every group on, leaves the music as it was, snaps the swarm with speed 1
			// and raises shake to 0.15.
			particles1.SetActive(true);
			particles2.SetActive(true);
			particles3.SetActive(true);
			particles4.SetActive(true);
			particles5.SetActive(true);
			particles6.SetActive(true);
			
			speed = 1.0f;
			distance = distanceHigh;
			
			GameMaster.mainCamera.GetComponent<CameraControl>().shakeIntensity = 0.15f;
			
			death.SetActive(true);
			death.transform.position = GameMaster.player.transform.position;
			// Translate defaults to local axes, so the death object starts at the player's
			// position offset by -6 on its own y and 1 on its own z.
			death.transform.Translate(0.0f, -6.0f, 1.0f);

			isDying = true;
		}
	}
}
