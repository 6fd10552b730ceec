/*
 * When activated, plays the "gaiolaCaindo" clip on the attached Animation.
 */
using UnityEngine;

public class gaiolaCaindo : Activable {
    public override void Activate() {
        GetComponent<Animation>().Play("gaiolaCaindo");
    }
}
