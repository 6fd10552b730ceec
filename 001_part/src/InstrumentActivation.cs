/*
 * On activation, fades the renderer's material alpha from 1 to 0 over about one second, then calls
 * GameMaster.GiveSong(1) and deactivates the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InstrumentActivation : Activable
{
    public override void Activate()
    {
        StartCoroutine(InstrumentActivate());
    }
    IEnumerator InstrumentActivate()
    {
        float fadeOut = 1.0f;

        while (fadeOut > 0) {
            fadeOut -= Time.deltaTime;
            GetComponent<Renderer>().material.color = new Color(1, 1, 1, fadeOut);
            yield return null;
        }
        
        GameMaster.GiveSong(1);

        gameObject.SetActive(false);
    }
}
