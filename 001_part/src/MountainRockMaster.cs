/*
 * Replaces two rocks with spare copies kept under this object. Awake clones both rocks as spares
 * and hides the first spare. Activate gives the spares the rocks' names and parents, destroys the
 * old rocks, points both cutscene triggers at the new ones and enables their colliders, then
 * clones fresh spares.
 */
using UnityEngine;

public class MountainRockMaster : Activable
{
    public GameObject rock1;
    public GameObject rock2;

    private GameObject rock1Replace;
    private GameObject rock2Replace;

    public CutsceneTrigger replace1Trigger;
    public CutsceneTrigger replace2Trigger;

    void Awake()
    {
        rock1Replace = Instantiate(rock1);
        rock2Replace = Instantiate(rock2);
        rock1Replace.transform.parent = gameObject.transform;
        rock2Replace.transform.parent = gameObject.transform;
        rock1Replace.SetActive(false);
    }

    public override void Activate()
    {
        rock1Replace.name = rock1.name;
        rock2Replace.name = rock2.name;
        rock1Replace.transform.parent = rock1.transform.parent;
        rock2Replace.transform.parent = rock2.transform.parent;
        Destroy(rock1);
        Destroy(rock2);
        rock1 = rock1Replace;
        rock2 = rock2Replace;
        replace1Trigger.triggerer = rock1;
        replace2Trigger.triggerer = rock2;
        replace1Trigger.GetComponent<Collider>().enabled = true;
        replace2Trigger.GetComponent<Collider>().enabled = true;
        // Cloned before rock1 is shown again, so rock1's new spare copies its inactive state.
        rock1Replace = Instantiate(rock1);
        rock2Replace = Instantiate(rock2);
        rock1Replace.transform.parent = gameObject.transform;
        rock2Replace.transform.parent = gameObject.transform;
        rock1.SetActive(true);
    }
}
