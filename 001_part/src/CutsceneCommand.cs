/*
 * Serializable record of one cutscene command: its type and general value slots of several kinds,
 * including a GameObject and a color.
 */
using UnityEngine;

[System.Serializable]
public class CutsceneCommand {
    public CutsceneCommandType commandType;

    public int intValue1;
    public float floatValue1;
    public float floatValue2;
    public float floatValue3;
    public float floatValue4;
    public string stringValue1;
    public string stringValue2;
    public bool boolValue1;
    public GameObject gameObjectValue1;
    public Color colorValue;
}
