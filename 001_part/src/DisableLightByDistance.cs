/*
 * Each frame enables each light whose XY distance to the camera is under distanceForOn and
 * disables the rest.
 */
using UnityEngine;

public class DisableLightByDistance : MonoBehaviour {

	public Light[] lights;
	public float distanceForOn;
	public GameObject cam;
	// Update is called once per frame
	void Update () {
		for( int i = 0 ; i < lights.Length ; ++i ) {
			// Depth is dropped from both points, so a camera at (0,0,-10) and a light at (3,4,5)
			// count as 5 apart.
			Vector3 pos = new Vector3(cam.transform.position.x, cam.transform.position.y, 0);
			Vector3 light_pos = new Vector3(lights[i].transform.position.x, lights[i].transform.position.y, 0);
			if(Vector3.Distance(pos, light_pos) < distanceForOn) {
				if(!lights[i].enabled) {
					lights[i].enabled = true;
				}
			}
			else {
				if(lights[i].enabled) {
					lights[i].enabled = false;
				}
			}
		}
	}
}
