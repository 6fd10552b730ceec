/*
 * Activate frees every Rigidbody on this object and its children, giving each the same velocity
 * and a small torque about x.
 */
using UnityEngine;

public class SmallTotemActivation : Activable
{
    public Vector3 force;

    public override void Activate()
    {
        foreach (Rigidbody rigidbody in transform.GetComponentsInChildren<Rigidbody>()) {
            rigidbody.isKinematic = false;
            rigidbody.velocity = force;
            rigidbody.AddTorque(Vector3.right);
        }
    }
}
