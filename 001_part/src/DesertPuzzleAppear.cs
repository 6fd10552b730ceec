/*
 * When activated, plays the "puzzle_appear" clip on this object's Animation component.
 */
using UnityEngine;

public class DesertPuzzleAppear : Activable
{

    public override void Activate()
    {
        GetComponent<Animation>().Play("puzzle_appear");
    }
}
