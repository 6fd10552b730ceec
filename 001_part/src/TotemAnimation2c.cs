/*
 * When activated, plays the "totem_metal2c" clip on the attached Animation.
 */
using UnityEngine;

public class TotemAnimation2c : Activable {
    public override void Activate() {
        GetComponent<Animation>().Play("totem_metal2c");
    }
}
