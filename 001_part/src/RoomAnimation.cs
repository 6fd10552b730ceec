/*
 * Holds five Activable classes that differ only in the clip they play: each Activate call plays
 * one fixed clip on the object's Animation component, and no class keeps state between calls.
 */
using UnityEngine;

public class Elevator01Animation : Activable
{
    public override void Activate()
    {
        GetComponent<Animation>().Play("elevator01_down");
    }
}

public class Elevator02Animation : Activable
{
    public override void Activate()
    {
        GetComponent<Animation>().Play("elevator02_down");
    }
}

public class Elevator03Animation : Activable
{
    public override void Activate()
    {
        GetComponent<Animation>().Play("elevator03_down");
    }
}

public class Elevator2Animation : Activable
{
    public override void Activate()
    {
        GetComponent<Animation>().Play("l_elevador_down2");
    }
}

public class ElevatorAnimation : Activable
{
    public override void Activate()
    {
        GetComponent<Animation>().Play("l_elevador_down");
    }
}
