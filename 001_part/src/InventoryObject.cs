/*
 * Holds one item's localized description lines and its display scale and fade for the inventory
 * strip. Start looks up the five lines by ID, leaves a line empty when its ID is empty, and hides
 * the item by zeroing alpha and scale. Update eases the scale toward targetScale, which
 * InventoryMaster sets, and ChangeColor applies the fade alpha. ChangeLanguage repeats the lookup
 * for every registered item, and UpdateInputText swaps the fifth line's ID for the variant that
 * matches the current controller.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Each item registers itself in a static list when it wakes, so language changes reach items that
/// are not yet in the inventory, and leaves it when destroyed.
/// </summary>
public class InventoryObject : MonoBehaviour {

  /// <summary>
  /// Created by the first Awake; ChangeLanguage does nothing while it is null.
  /// </summary>
  public static ArrayList listOfObjects;

  /// <summary>
  /// This is only a sort key: InventoryMaster orders by it and then places items by their index.
  /// </summary>
  [Tooltip ("This item's inventory position (left to right)")]
  public int inventoryPosition;

  [Tooltip("Line 1 of this object's description.")]
  public string inventoryDescription1ID;
  [Tooltip("Line 2 of this object's description.")]
  public string inventoryDescription2ID;
  [Tooltip("Line 3 of this object's description.")]
  public string inventoryDescription3ID;
  [Tooltip("Line 4 of this object's description.")]
  public string inventoryDescription4ID;
  [Tooltip("Line 5 of this object's description.")]
  public string inventoryDescription5ID;
  //This will change on start and if the string has changed languages.
  [HideInInspector]
  public string inventoryDescription1;
  [HideInInspector]
  public string inventoryDescription2;
  [HideInInspector]
  public string inventoryDescription3;
  [HideInInspector]
  public string inventoryDescription4;
  [HideInInspector]
  public string inventoryDescription5;
  tk2dSprite sprite;

  /// <summary>
  /// Starts at 0, so an item stays invisible until InventoryMaster gives it a scale.
  /// </summary>
  [HideInInspector]
  public float targetScale;

  /// <summary>
  /// Base IDs whose text differs per controller; InputSpecificText compares against these.
  /// </summary>
  public string[] listOfInputText;

  void Awake () {
    if (listOfObjects == null) {
      listOfObjects = new ArrayList ();
    }
    listOfObjects.Add (this);
  }

  void OnDestroy () {
    listOfObjects.Remove (this);
  }

  void Start () {
    // An empty ID gives an empty line instead of a dictionary lookup.
    inventoryDescription1 = (inventoryDescription1ID != "") ? GameMaster.textDisplay.textDictionary[inventoryDescription1ID] as string : "";
    inventoryDescription2 = (inventoryDescription2ID != "") ? GameMaster.textDisplay.textDictionary[inventoryDescription2ID] as string : "";
    inventoryDescription3 = (inventoryDescription3ID != "") ? GameMaster.textDisplay.textDictionary[inventoryDescription3ID] as string : "";
    inventoryDescription4 = (inventoryDescription4ID != "") ? GameMaster.textDisplay.textDictionary[inventoryDescription4ID] as string : "";
    inventoryDescription5 = (inventoryDescription5ID != "") ? GameMaster.textDisplay.textDictionary[inventoryDescription5ID] as string : "";
    sprite = GetComponent<tk2dSprite>();
    // Alpha 0 until the inventory fades in, and scale 0 so the item grows in once a scale is set.
    sprite.color = new Color (1, 1, 1, 0);
    targetScale = 0;
    transform.localScale = new Vector3 (0, 0, 0);
  }

  void Update () {
    // Closes 10% of the gap each frame, e.g. from 0 toward 1: 0.1, 0.19, 0.271.
    transform.localScale = Vector3.Lerp (transform.localScale, Vector3.one * targetScale, 0.1f);
  }

  public void ChangeColor (Color newColor) {
    // Relies on Start having fetched the sprite.
    sprite.color = newColor;
  }

  public static void ChangeLanguage () {
    if (listOfObjects != null) {
      foreach (InventoryObject obj in listOfObjects) {
        obj.inventoryDescription1 = (obj.inventoryDescription1ID != "") ? GameMaster.textDisplay.textDictionary[obj.inventoryDescription1ID] as string : "";
        obj.inventoryDescription2 = (obj.inventoryDescription2ID != "") ? GameMaster.textDisplay.textDictionary[obj.inventoryDescription2ID] as string : "";
        obj.inventoryDescription3 = (obj.inventoryDescription3ID != "") ? GameMaster.textDisplay.textDictionary[obj.inventoryDescription3ID] as string : "";
        obj.inventoryDescription4 = (obj.inventoryDescription4ID != "") ? GameMaster.textDisplay.textDictionary[obj.inventoryDescription4ID] as string : "";
        obj.inventoryDescription5 = (obj.inventoryDescription5ID != "") ? GameMaster.textDisplay.textDictionary[obj.inventoryDescription5ID] as string : "";

      }
    }
  }

  public void UpdateInputText () {
    if (inventoryDescription5ID != "") {
      // The stored ID is replaced, so later calls start from the suffixed form, which
      // InputSpecificText maps back to its base first.
      inventoryDescription5ID = InputSpecificText (inventoryDescription5ID);
      inventoryDescription5 = GameMaster.textDisplay.textDictionary[inventoryDescription5ID] as string;
    }
  }

  /// <summary>
  /// For a base ID listed in listOfInputText, appends "_ps" or "_xbox" for gamepads. A listed base's
  /// suffixed ID is first taken back to the base ID. Otherwise the ID is returned unchanged, for
  /// example "x" becomes "x_ps" on a PS pad.
  /// </summary>
  string InputSpecificText (string id) {
    string returnString = id;
    for (int i = 0; i < listOfInputText.Length; i ++) {
      if (listOfInputText[i] == id) {
        // Keyboard keeps the base ID.
        if (InputMaster.ctrlType != InputMaster.CtrlType.KEYBOARD) {
          if (InputMaster.ctrlType == InputMaster.CtrlType.PS) {
            returnString += "_ps";
          } else if (InputMaster.ctrlType == InputMaster.CtrlType.XBOX) {
            returnString += "_xbox";
          }
        }
      } else {
        string psString = listOfInputText[i] + "_ps";
        string xboxString = listOfInputText[i] + "_xbox";
        // Recursing on the base applies the current controller's suffix, so x_xbox becomes x_ps on
        // a PS pad, or x on keyboard.
        if (id == psString || id == xboxString) {
          returnString = InputSpecificText (listOfInputText[i]);
        }
      }
    }
    return returnString;
  }

}
