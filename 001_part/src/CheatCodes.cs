/*
 * Keeps a cheats flag, off by default, and S as the next key.
 */
using UnityEngine;

public class CheatCodes : MonoBehaviour {
	bool cheatsEnabled = false;

	KeyCode next = KeyCode.S;

	void Update () {
        
    }
}
