/*
 * Moves the named animation to a random time within its length when the object wakes.
 */
using UnityEngine;

public class AnimationAtRandomPoint : MonoBehaviour
{
    public string animationName;

	void Awake ()
    {
        GetComponent<Animation>()[animationName].time = 
            Random.value * GetComponent<Animation>()[animationName].length;
	}
}
