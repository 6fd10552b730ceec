/*
 * Activate plays this object's DoorRise animation clip.
 */
using UnityEngine;

public class DesertDoorBehaviour : Activable {
	public override void Activate (){
		GetComponent<Animation>().Play("DoorRise");
	}
}
