/*
 * When activated, plays the "totem_metal" clip on the attached Animation.
 */
using UnityEngine;

public class TotemAnimation : Activable {
    public override void Activate() {
        GetComponent<Animation>().Play("totem_metal");
    }
}
