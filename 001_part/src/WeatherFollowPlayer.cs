/*
 * Follows the player at a fixed offset each frame; activation turns it 180 degrees about its own
 * up axis.
 */
using UnityEngine;

public class WeatherFollowPlayer : Activable {

    public Vector3 distance;

	void Awake () {
		
	}
	
	// Update is called once per frame
	void Update () {
        transform.position = GameMaster.player.transform.position + distance; 
	}

    public override void Activate()
    {
        transform.Rotate(Vector3.up, 180f);
    }
}
