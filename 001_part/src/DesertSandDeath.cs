/*
 * When the player touches it, fades to black, moves the player to a random target while the screen
 * is dark, then fades back in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DesertSandDeath : MonoBehaviour
{
    public GameObject[] targetLocations;
    void OnTriggerEnter(Collider collider)
    {
        if(collider == GameMaster.player.GetComponent<Collider>())
        {
            StartCoroutine(Die());
        }
    }

    /// <summary>
    /// Needs at least one target; the move comes 1.5 s after the 0.5 s fade-out starts, and the
    /// fade-in starts 1 s later.
    /// </summary>
    private IEnumerator Die()
    {
        GameMaster.screenFade.FadeOut(0.5f, Color.black);
        yield return new WaitForSeconds(1.5f);
        GameMaster.player.transform.position = targetLocations[Random.Range(0, targetLocations.Length)].transform.position;
        yield return new WaitForSeconds(1f);
        GameMaster.screenFade.FadeIn(0.5f, Color.black);

    }
}
