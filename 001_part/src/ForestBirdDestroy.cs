/*
 * On the first collision with a collider tagged "Totem", records the relative velocity and
 * releases each piece in turn, 0.02 seconds apart, with half that velocity.
 */
using UnityEngine;
using System.Collections;

public class ForestBirdDestroy : MonoBehaviour
{
    public GameObject[] pieces;
    bool isBroken;
    Vector3 collisionVelocity;

    void OnCollisionEnter(Collision collision)
    {
        // Collision with the totem
        if (!isBroken && collision.collider.tag == "Totem") {
            collisionVelocity = collision.relativeVelocity;
            StartCoroutine(BreakBird());
            // Set once and never cleared, so later hits against the totem do not restart the
            // breakup.
            isBroken = true;
        }
    }

    IEnumerator BreakBird()
    {
        // Break pieces
        foreach (GameObject piece in pieces)
        {
            yield return new WaitForSeconds(0.02f);

            piece.GetComponent<Rigidbody>().isKinematic = false;
            piece.GetComponent<Rigidbody>().velocity = collisionVelocity/2;
        }
    }
}
