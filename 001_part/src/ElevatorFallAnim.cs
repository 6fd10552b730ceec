/*
 * When activated, plays the "elevatorFallAnim" clip on this object's Animation component.
 */
using UnityEngine;

public class ElevatorFallAnim : Activable
{
    public override void Activate()
    {
        GetComponent<Animation>().Play("elevatorFallAnim");
    }
}
