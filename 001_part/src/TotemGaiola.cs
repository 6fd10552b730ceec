/*
 * When activated, plays the "totemCage" clip on the attached Animation.
 */
using UnityEngine;

public class TotemGaiola : Activable {
    public override void Activate() {
        GetComponent<Animation>().Play("totemCage");
    }

}
