/*
 * Plays the rotateValvula animation clip on this object when activated.
 */
using UnityEngine;

public class FD_rotateValvula : Activable
{
    public override void Activate()
    {
        GetComponent<Animation>().Play("rotateValvula");
    }

}
