using UnityEngine;

/// <summary>
/// Children 0 and 1 mark the camera limits; they may be placed in either order.
/// </summary>
public class CameraBounds : MonoBehaviour {
    float leftBound, rightBound;

    void Awake() {
        Transform leftObject = transform.GetChild(0);
        Transform rightObject = transform.GetChild(1);

        if (leftObject.position.x < rightObject.position.x) {
            rightBound = rightObject.position.x;
            leftBound = leftObject.position.x;
        } else {
            rightBound = leftObject.position.x;
            leftBound = rightObject.position.x;
        }

        // The markers are only read once in Awake, so they are removed afterwards.
        Destroy(leftObject.gameObject);
        Destroy(rightObject.gameObject);
    }

    void OnTriggerEnter(Collider collider) {
        if (collider == GameMaster.player.GetComponent<Collider>()) {
            GameMaster.mainCamera.GetComponent<CameraControl>().SetBounds(leftBound, rightBound);
        }
    }

    void OnTriggerExit(Collider collider) {
        if (collider == GameMaster.player.GetComponent<Collider>()) {
            // Leaving the trigger drops one limit: in overlapping zones the camera keeps the bounds
            // set last until the player has left them all.
            GameMaster.mainCamera.GetComponent<CameraControl>().RemoveBounds();
        }
    }
}
