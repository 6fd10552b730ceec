/*
 * When activated, calls GameMaster.TakeSong with the configured song number.
 */
using UnityEngine;

public class SongTakerActivation : Activable {

	public int song;

	public override void Activate()
    {
		GameMaster.TakeSong(song);
	}
	
}
