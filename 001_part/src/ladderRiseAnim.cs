/*
 * When activated, plays the "ladderRiseAnim" clip on this object's Animation component.
 */
using UnityEngine;

public class ladderRiseAnim : Activable
{
    public override void Activate()
    {
        GetComponent<Animation>().Play("ladderRiseAnim");
    }
}
