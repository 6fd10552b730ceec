/*
 * When activated, passes INDEX.DESERT to GameMaster.GiveSong.
 */
using UnityEngine;

public class DesertSongGiver : Activable
{
    public override void Activate()
    {
        GameMaster.GiveSong(INDEX.DESERT);
    }
}
