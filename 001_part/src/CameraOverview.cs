/*
 * While the player stays in this trigger, the main camera's CameraControl runs an overview at the
 * first child's position; exit stops it through the reference cached on entry.
 */
using UnityEngine;

public class CameraOverview : MonoBehaviour {
    CameraControl cameraControl;

    void OnTriggerEnter(Collider collider) {
        if (collider == GameMaster.player.GetComponent<Collider>()) {
            cameraControl = GameMaster.mainCamera.GetComponent<CameraControl>();
            cameraControl.StartOverview(transform.GetChild(0).position);
        }
    }

    void OnTriggerExit(Collider collider) {
        if (collider == GameMaster.player.GetComponent<Collider>()) {
            cameraControl.StopOverview();
        }
    }
}
