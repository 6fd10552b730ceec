/*
 * Each Activate swaps the tk2dSprite between two named frames, alternating and starting with
 * des_vento_topo01.
 */
using UnityEngine;

public class DesertDirectionPostBehaviour : Activable {
	private bool directionRight = true;
	
	public override void Activate (){
		if (directionRight)
			GetComponent<tk2dSprite>().SetSprite("des_vento_topo01");
		else
			GetComponent<tk2dSprite>().SetSprite("des_vento_topo02");

		directionRight = !directionRight;
	}
}
