/*
 * On activation, snaps the object to the resting place's position and rotation, then makes its
 * rigidbody non-kinematic so physics takes over.
 */
using UnityEngine;

public class CavePushableRest : Activable
{
    public GameObject restingPlace;
    public AudioClip fallSound;

    public override void Activate()
    {
        transform.position = restingPlace.transform.position;
        transform.rotation = restingPlace.transform.rotation;
        GetComponent<Rigidbody>().isKinematic = false;
    }
}
