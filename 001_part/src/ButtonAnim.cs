/*
 * When activated, plays the "button" clip on this object's Animation component.
 */
using UnityEngine;

public class ButtonAnim : Activable
{
    public override void Activate()
    {
        GetComponent<Animation>().Play("button");
    }
}
