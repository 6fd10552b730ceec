/*
 * Trigger volume that lowers the linked button while the player's collider is inside it and raises
 * it again when that collider leaves.
 */
using UnityEngine;

public class ForestButtonActivation : MonoBehaviour
{
    // Object to be raised/lowered
    public ForestButtonBehaviour button;

    void OnTriggerEnter(Collider collider)
    {
        if (collider == GameMaster.player.GetComponent<Collider>()) {
            // Lowers button
            button.LowerButton();
        }
    }
    void OnTriggerExit(Collider collider)
    {
        if (collider == GameMaster.player.GetComponent<Collider>()) {
            // Raises button
            button.RaiseButton();
        }
    }
}
