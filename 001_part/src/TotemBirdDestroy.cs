/*
 * On its first collision with a collider tagged "Totem", frees each listed piece after its own
 * cumulative delay, with its set force plus half the collision's relative velocity.
 */
using UnityEngine;
using System.Collections;

public class TotemBirdDestroy : MonoBehaviour
{
    public BreakdownPiece[] pieces;
    bool isBroken;
    Vector3 collisionVelocity;

    void OnCollisionEnter(Collision collision)
    {
        // Collision with the totem
        if (!isBroken && collision.collider.tag == "Totem") {
            collisionVelocity = collision.relativeVelocity;
            StartCoroutine(BreakBird());
            isBroken = true;
        }
    }

    IEnumerator BreakBird()
    {
        // Break pieces
        foreach (BreakdownPiece piece in pieces)
        {
            yield return new WaitForSeconds(piece.intervalBefore);

            piece.birdObject.GetComponent<Rigidbody>().isKinematic = false;
            // For example, a force of (1, 2, 0) and a relative velocity of (4, 0, 0) give (3, 2,
            // 0).
            piece.birdObject.GetComponent<Rigidbody>().velocity = piece.force + (collisionVelocity / 2);
        }
    }

    [System.Serializable]
    public class BreakdownPiece
    {
        public float intervalBefore;
        public GameObject birdObject;
        public Vector3 force;
    }
}
