/*
 * When activated, calls GameMaster.GiveSong with the configured song number.
 */
using UnityEngine;

public class SongGiverActivation : Activable {

	public int song;

    public override void Activate()
    {
        GameMaster.GiveSong(song);
    }
}
