/*
 * Hides the ladder object while the player's collider is inside this trigger and shows it again
 * when the player leaves.
 */
using UnityEngine;

public class DesertLadderBlocker : MonoBehaviour
{
    public GameObject ladder;

    void OnTriggerEnter(Collider collider)
    {
        if (collider == GameMaster.player.GetComponent<Collider>())
        {
            ladder.SetActive(false);
        }
    }

    void OnTriggerExit(Collider collider)
    {
		if (collider == GameMaster.player.GetComponent<Collider>())
        {
            ladder.SetActive(true);
        }
	}
}
