/*
 * Each activation plays the ladder's up clip or its down clip in turn, starting with up; two
 * public methods emit set bursts of pebbles and dust.
 */
using UnityEngine;

public class CaveLadderAnimation : Activable
{
    private bool stateRisen = false;
    public ParticleSystem pebbles;
    public int pebblesBurst;
    public ParticleSystem dust;
    public int dustBurst;
    public override void Activate()
    {
        if (stateRisen)
        {
            GetComponent<Animation>().Play("ladder_down");
        }
        else
        {
            GetComponent<Animation>().Play("ladder_up");            
        }
        // Flipped after playing, so the next call picks the other clip.
        stateRisen = !stateRisen;
    }
    public void EmitPebbles()
    {
        pebbles.Emit(pebblesBurst);
    }
    public void EmitDust()
    {
        dust.Emit(dustBurst);
    }
}
