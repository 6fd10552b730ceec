/*
 * The first Activate plays the "bau_cylinder" animation. Every later call plays "bau_open" and,
 * one second later, the instrument's "bau_instrument" animation.
 */
using UnityEngine;

public class RuinPuzzleChestActivation : Activable
{
    private bool chestOpening = false;
    public Animation instrument;

    public override void Activate()
    {
        // First Activation is chest animation
        if (!chestOpening) {
            GetComponent<Animation>().Play("bau_cylinder");
            chestOpening = true;
        }
        // Second Activation is instrument animation
        else {
            GetComponent<Animation>().Play("bau_open");
            // Invoke calls ShowInstrument by name, so renaming that method breaks this call.
            Invoke("ShowInstrument", 1.0f); 
        }
    }

    void ShowInstrument()
    {
        instrument.Play("bau_instrument");   
    }
}
