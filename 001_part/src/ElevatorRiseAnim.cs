/*
 * When activated, plays the "elevatorRiseAnim" clip on this object's Animation component.
 */
using UnityEngine;

public class ElevatorRiseAnim : Activable
{
    public override void Activate()
    {
        GetComponent<Animation>().Play("elevatorRiseAnim");
    }
}
