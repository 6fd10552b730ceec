/*
 * Activation plays the "gears" clip on this object's Animation component.
 */
using UnityEngine;

public class PuzzleAnimation : Activable
{
    public override void Activate()
    {
        GetComponent<Animation>().Play("gears");
    }
}
