/*
 * Freezes and restores every registered object at once through the static Stop and Resume. Each
 * instance joins a shared list in Awake and leaves it in OnDestroy. Stop turns colliders into
 * triggers, makes rigidbodies kinematic, pauses particles, zeroes the named animation's speed,
 * mutes audio and pauses LightFlicker, saving prior flags per instance. Resume writes those flags
 * back, and isPaused records which of the two ran last.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TimeStopObject : MonoBehaviour {

	public static bool isPaused;
	/// <summary>
	/// Static, so the list outlives scenes; entries leave it only in OnDestroy.
	/// </summary>
	static ArrayList instances;
	public string animationName;
	// What Stop found, so Resume gives each part back its own state.
	bool wasTrigger, wasKinematic, wasPlaying, wasMuted;

	void Awake()
	{		
		// The first instance of a scene clears the flag, so a fresh scene starts unpaused; one made
		// during a stop leaves it set.
		if(instances == null || instances.Count == 0)
		{
			isPaused = false;
		}
		if(instances == null) 
		{
			instances = new ArrayList();
		}
		instances.Add(this);
	}

	public static void Stop()
	{
		foreach(TimeStopObject tso in instances) 
		{
			
			//get parts
			
			if(tso.GetComponent<Collider>() != null)
			{
				tso.wasTrigger = tso.GetComponent<Collider>().isTrigger;
				tso.GetComponent<Collider>().isTrigger = true;
			}
			
			if(tso.GetComponent<Rigidbody>() != null)
			{
				tso.wasKinematic = tso.GetComponent<Rigidbody>().isKinematic;
				tso.GetComponent<Rigidbody>().isKinematic = true;
			}

			if(tso.GetComponent<ParticleSystem>() != null)
			{
				tso.wasPlaying = tso.GetComponent<ParticleSystem>().isPlaying;
				// wasPlaying decides whether Resume restarts the system, so one already stopped
				// stays stopped.
				tso.GetComponent<ParticleSystem>().Pause();
			}

			if(tso.GetComponent<Animation>() != null) 
			{
				if(tso.GetComponent<Animation>()[tso.animationName] != null) 
				{
					// Speed 0 holds the named clip on its current frame; Resume sets the speed to
					// 1, not to any earlier value.
					tso.GetComponent<Animation>()[tso.animationName].speed = 0;
				}
			}
			
			if(tso.GetComponent<AudioSource>() != null) 
			{
				tso.wasMuted = tso.GetComponent<AudioSource>().mute;
				tso.GetComponent<AudioSource>().mute = true;
			}
			
			if(tso.GetComponent<LightFlicker>() != null) 
			{
				tso.GetComponent<LightFlicker>().Pause();
			}

		}
		isPaused = true;
	}

	public static void Resume()
	{
		foreach(TimeStopObject tso in instances) 
		{

			//get parts
			
			if(tso.GetComponent<Collider>() != null)
			{
				tso.GetComponent<Collider>().isTrigger = tso.wasTrigger;
			}
			
			if(tso.GetComponent<Rigidbody>() != null)
			{
				tso.GetComponent<Rigidbody>().isKinematic = tso.wasKinematic;
				// A tiny downward force after unfreezing wakes the body, so physics moves it
				// again.
				tso.GetComponent<Rigidbody>().AddForce(0, -0.1f, 0);
			}

			if(tso.GetComponent<ParticleSystem>() != null && tso.wasPlaying)
			{
				tso.GetComponent<ParticleSystem>().Play();
			}

			if(tso.GetComponent<Animation>() != null) 
			{
				if(tso.GetComponent<Animation>()[tso.animationName] != null) 
				{
					tso.GetComponent<Animation>()[tso.animationName].speed = 1;
				}
			}
			
			if(tso.GetComponent<AudioSource>() != null) 
			{
				tso.GetComponent<AudioSource>().mute = tso.wasMuted;
			}
			
			if(tso.GetComponent<LightFlicker>() != null) 
			{
				tso.GetComponent<LightFlicker>().Resume();
			}

		}

		isPaused = false;
	}

	void OnDestroy() {
		instances.Remove(this);
	}
}
