/*
 * Keeps this object alive when a new scene loads.
 */
using UnityEngine;

public class PersistThroughScenes : MonoBehaviour
{
	void Awake()
	{
		DontDestroyOnLoad(this);
	}
}
