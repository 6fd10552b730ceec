/*
 * When the player enters this trigger, footsteps switch to the group named by footstepGroupName.
 */
using UnityEngine;

public class ChangeFootstepSound : MonoBehaviour {
    public string footstepGroupName;

    void OnTriggerEnter(Collider collider) {
        if (collider == GameMaster.player.GetComponent<Collider>()) {
            GameMaster.playerAnimations.ChangeFootstepGroup(footstepGroupName);
        }
    }
}
