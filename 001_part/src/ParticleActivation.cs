/*
 * Drives the attached particle system either as a one-off burst of a given count or as a timed
 * stream that sets an emission rate, waits, then sets it back to zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ParticleActivation : MonoBehaviour {

	public void Burst(int particles)
	{
		GetComponent<ParticleSystem>().Emit(particles);
	}

	public void EmitForSeconds(float newEmissionRate, float seconds){
		StartCoroutine(EmitForSecondsCoroutine(newEmissionRate, seconds));
	}

	IEnumerator EmitForSecondsCoroutine(float newEmissionRate, float seconds)
	{
		GetComponent<ParticleSystem>().emissionRate = newEmissionRate;
		yield return new WaitForSeconds(seconds);
		GetComponent<ParticleSystem>().emissionRate = 0;
	}
}
