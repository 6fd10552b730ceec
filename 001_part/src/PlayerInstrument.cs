/*
 * Hands this object to PlayerAnimations as its instrument, then hides it.
 */
using UnityEngine;

public class PlayerInstrument : MonoBehaviour
{
    void Start()
    {
        GameMaster.playerAnimations.instrumentObject = gameObject;
        gameObject.SetActive(false);
    }
}
