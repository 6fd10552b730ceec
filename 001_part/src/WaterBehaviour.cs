/*
 * Moves the object around an ellipse centred on its starting position, with direction, radii and
 * speed picked at random in Awake.
 */
using UnityEngine;

public class WaterBehaviour : MonoBehaviour
{
    bool isCounterClockwise;
    float speed;
    float progress;
    float magnitudeX;
    float magnitudeY;
    Vector3 root;

    private void Awake()
    {
        root = transform.position;
        isCounterClockwise = Random.Range(0, 2) == 1;
        // Random.value lies between 0 and 1, so the remainder plus 0.025 gives a radius from 0.025
        // up to just under 0.1. Speed likewise falls between 0.1 and 0.2 cycles per second, one
        // loop every 5 to 10 seconds.
        magnitudeX = Random.value % 0.075f + 0.025f;
        magnitudeY = Random.value % 0.075f + 0.025f;
        speed = Random.value % 0.1f + 0.1f;
    }

    void Update()
    {
        Vector3 newPosition = transform.position;

        if (isCounterClockwise) {
            progress -= speed * Time.deltaTime;
            if (progress < 0.0f)
                ++progress;
            newPosition.x = root.x + Mathf.Sin(progress * 2 * Mathf.PI) * magnitudeX;
            newPosition.y = root.y + Mathf.Cos(progress * 2 * Mathf.PI) * magnitudeY;
        }
        else {
            progress += speed * Time.deltaTime;
            if (progress > 1.0f)
                --progress;
            newPosition.x = root.x + Mathf.Sin(progress * 2 * Mathf.PI) * magnitudeX;
            newPosition.y = root.y + Mathf.Cos(progress * 2 * Mathf.PI) * magnitudeY;
        }

        transform.position = newPosition;
        
    }
}
