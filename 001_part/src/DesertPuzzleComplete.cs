/*
 * When activated, plays the "puzzle_end" clip on this object's Animation component.
 */
using UnityEngine;

public class DesertPuzzleComplete : Activable
{

    public override void Activate()
    {
        GetComponent<Animation>().Play("puzzle_end");
    }
}
