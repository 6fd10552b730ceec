/*
 * Each frame eases the eye toward a point radius units from its rest position in the player's
 * direction, covering 10% of the remaining gap per frame.
 */
using UnityEngine;

public class EyeFollow : MonoBehaviour {

	Vector3 rootPosition;
	public float radius;

	// Use this for initialization
	void Awake () {
		rootPosition = transform.localPosition;
	}
	
	// Update is called once per frame
	void Update () {
		if (GameMaster.player != null)
        {
			Vector3 dif = GameMaster.player.transform.position - (rootPosition + transform.parent.position);
			dif = dif.normalized * radius;
			dif.z = 0;
			
			dif = transform.InverseTransformDirection(dif);

			this.transform.localPosition = Vector3.Lerp(this.transform.localPosition, rootPosition + dif, 0.1f);
		}
	}
}
