/*
 * When activated, plays the "areia_desaparece" clip on this object's Animation component.
 */
using UnityEngine;

public class SandAnim : Activable
{

    public override void Activate()
    {
        GetComponent<Animation>().Play("areia_desaparece");
    }
}
