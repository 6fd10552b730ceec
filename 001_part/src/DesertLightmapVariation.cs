using UnityEngine;
using System.Collections;
///<summary>This script modifies lightmaps, fading between white and gray during a period of time.</summary>
public class DesertLightmapVariation : MonoBehaviour {


    /// <summary>
    /// Intensity is used as an equal grey value for all three color channels, so values in 0..1 map
    /// to black through white.
    /// </summary>
    public float minIntensity; //the lowest intensity
    public float maxIntensity; //the highest intensity
    public float frequency; //the period 
    public float randomize; //intensifies the randomness of cycles
    private bool master; //whether this instance is the one running the clock

	/// <summary>
	/// All fields here are static, so every instance shares one clock and the lights pulse in step.
	/// </summary>
	private static float randomizeValue;

    private static float progress; //a variable for lerping towards min or max intensity
    private static float progressTime; //a variable that makes time pass at a variable pace
    private static bool activated; //whether or not a "master" behaviour runs the clock, which lasts until the master is destroyed

    void Awake()
	{
		progress = 0f;
		progressTime = 0f;
		// Only the first instance runs the clock; later instances only read the shared progress.
		// The flag stays set while the master lives.
		if (!activated)
		{
			activated = true;
			master = true;
			StartCoroutine(Flicker());
		}
	}

	void Update () {
		float lightColor = Mathf.Lerp(minIntensity, maxIntensity, progress); //update color
		GetComponent<Renderer>().material.color = new Color(lightColor, lightColor, lightColor, 1); //apply color
	}

	public IEnumerator Flicker() //make time pass at a variable pace
    {
		while (true) //coroutine remains active for the remainder of the game
        {
			// Each frame advances the clock by 1 to 1+randomize times real time; with randomize
			// 0.5, one second adds between 1 and 1.5.
			progressTime += Time.deltaTime * ((1 + Random.value * randomize)); //roll a randomizer
			// Maps the sine from -1..1 onto 0..1 for the Lerp in Update; frequency is in radians
			// per clock unit.
			progress = ((Mathf.Sin(frequency * progressTime)) + 1) / 2; //get period
			yield return null;
		}
	}

	private void OnDestroy()
	{
		StopAllCoroutines();
		// The master goes with its scene, so the first instance of the next load takes over.
		if (master)
			activated = false;
	}
}
