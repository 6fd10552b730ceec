/*
 * Spins the object about its local z axis at speed degrees per second.
 */
using UnityEngine;

public class WindmillRotation : MonoBehaviour
{
    public float speed;

	void Update ()
    {
        transform.Rotate(0, 0, speed*Time.deltaTime);
	}
}
