/*
 * When activated, plays the "ladderFallAnim" clip on this object's Animation component.
 */
using UnityEngine;

public class ladderFallAnim : Activable
{
    public override void Activate()
    {
        GetComponent<Animation>().Play("ladderFallAnim");
    }
}
