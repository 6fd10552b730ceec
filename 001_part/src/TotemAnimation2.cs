/*
 * When activated, plays the "totem_metal2b" clip on the attached Animation.
 */
using UnityEngine;

public class TotemAnimation2 : Activable {
    public override void Activate() {
        GetComponent<Animation>().Play("totem_metal2b");
    }
}
