/*
 * Drives a short scripted demo in which the character walks, is struck by spikes on a mouse click,
 * then walks again until the inherited scene timer moves on. Update eases the walk speed toward a
 * target and moves the controller and camera at that speed. While no strike is playing, Update
 * keeps the spikes template under the character. A click sets the running flag and zero target
 * speed, and the coroutine plays the strike. The flag is cleared only after the hurt time and the
 * cooldown.
 */
using UnityEngine;

public class DemoRuins : DemoTemplate
{
	private bool running = false;

	public Animator character;

	public CharacterController controller;

	public GameObject cameraControl;

	public GameObject spikes;

	public ParticleSystem particles;

	public int particlesBurstMin;

	public int particlesBurstMax;

	public float spikesScaleMin = 0.8f;

	public float spikesScaleMax = 1.2f;

	private Vector3 spikesRoot;

	public AudioClip[] spikesSound;

	public float hurtDuration;

	public float hurtCooldown;

	public float walkSpeed;

	private float actualWalkSpeed;

	private float currentWalkSpeed;

	private void Awake()
	{
		actualWalkSpeed = walkSpeed;
		// Runs once, calling GoToNextScene by name after timeToNextScene seconds.
		Invoke("GoToNextScene", timeToNextScene);
	}

	private void Update()
	{
		if (Input.GetKey(KeyCode.Escape))
		{
			Application.Quit();
		}
		// Closes 5% of the gap each frame, so the easing depends on frame rate. For example, going
		// from 0 toward 4 gives 0.2, then 0.39.
		currentWalkSpeed = Mathf.Lerp(currentWalkSpeed, actualWalkSpeed, 0.05f);
		character.SetFloat("WalkSpeed", currentWalkSpeed);
		// Adds a steady downward move of 1 unit per second to the forward move along negative z.
		controller.Move(new Vector3(0f, -1f, 0f - currentWalkSpeed) * Time.deltaTime);
		cameraControl.transform.Translate(new Vector3(currentWalkSpeed * Time.deltaTime, 0f, 0f));
		if (!running)
		{
			spikes.transform.position = new Vector3(character.transform.position.x, spikes.transform.position.y, character.transform.position.z);
			// Frozen while running, so the spikes rise where the strike began.
			spikesRoot = spikes.transform.position;
		}
		if (Input.GetMouseButton(0) || Input.GetMouseButton(1))
		{
			// Running blocks a second coroutine from starting while one is active.
			if (!running)
			{
				actualWalkSpeed = 0f;
				running = true;
				StartCoroutine(AnimationCoroutine());
			}
		}
	}

	private System.Collections.IEnumerator AnimationCoroutine()
	{
		float progress = 0f;
		if (spikesSound.Length > 0)
		{
			AudioSource.PlayClipAtPoint(spikesSound[Random.Range(0, spikesSound.Length)], spikesRoot);
		}
		if (particles)
		{
			// The integer Random.Range excludes the max, so the count runs from min to max minus
			// 1.
			particles.Emit(Random.Range(particlesBurstMin, particlesBurstMax));
		}
		GameObject newSpikes = Object.Instantiate(spikes);
		newSpikes.transform.localScale *= Random.Range(spikesScaleMin, spikesScaleMax);
		if (Random.Range(0, 2) == 1)
		{
			// Flips all three axes, mirroring the copy about half the time.
			newSpikes.transform.localScale *= -1f;
		}
		while (progress < 1f)
		{
			// Steps at 10 per second, clamped so progress ends at exactly 1, which takes about 0.1
			// s. The spikes rise 2 units.
			progress += Mathf.Min(Time.deltaTime * 10f, 1f - progress);
			newSpikes.transform.position = new Vector3(spikesRoot.x, spikesRoot.y + progress * 2f, spikesRoot.z);
			yield return null;
		}
		character.SetBool("Hurt", true);
		yield return new WaitForSeconds(hurtDuration);
		character.SetBool("Hurt", false);
		actualWalkSpeed = walkSpeed;
		yield return new WaitForSeconds(hurtCooldown);
		running = false;
	}
}
