/*
 * Activate swaps every child renderer's main texture for the cracked one, waits half a second,
 * then frees each listed piece in order with its own velocity.
 */
using UnityEngine;
using System.Collections;

public class TotemActivation : Activable
{
    public Texture crackedTexture;
    public BreakdownPiece[] pieces;

    public override void Activate()
    {
        StartCoroutine(BreakTotem());
    }

    IEnumerator BreakTotem()
    {
        // Changed texture
        foreach (Renderer renderer in transform.GetComponentsInChildren<Renderer>())
        {
            // Assigning through material gives each renderer its own copy of the material.
            renderer.material.SetTexture("_MainTex", crackedTexture);
        }

        // Wait half a second for reasons
        yield return new WaitForSeconds(0.5f);

        // Break pieces
        foreach (BreakdownPiece piece in pieces)
        {
            // Delays add up: with intervals of 0.2 and 0.3, the pieces fall 0.7 and 1.0 seconds
            // after Activate.
            yield return new WaitForSeconds(piece.intervalBefore);

            piece.totemObject.GetComponent<Rigidbody>().isKinematic = false;
            piece.totemObject.GetComponent<Rigidbody>().velocity = piece.force;
        }
    }

    [System.Serializable]
    public class BreakdownPiece
    {
        public float intervalBefore;
        public GameObject totemObject;
        public Vector3 force;
    }
}
