/*
 * Each activation flips the direction, then shows one set of ways and hides the other.
 */
using UnityEngine;

public class DesertWaySwitch : Activable
{

	/// <summary>
	/// Starts true, so the first activation switches to the left ways.
	/// </summary>
	private bool directionRight = true;
	public GameObject[] rightWays;
	public GameObject[] leftWays;


	public override void Activate()
	{
		directionRight = !directionRight;
		if (directionRight)
		{
			foreach (GameObject way in rightWays)
			{
				way.SetActive(true);
			}
			foreach (GameObject way in leftWays)
			{
				way.SetActive(false);
			}
		}
		else
		{
			foreach (GameObject way in rightWays)
			{
				way.SetActive(false);
			}
			foreach (GameObject way in leftWays)
			{
				way.SetActive(true);
			}
		}
	}
}
