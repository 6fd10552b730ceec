/*
 * Runs a single on-screen inventory strip. AddItem keeps the shared list sorted by
 * inventoryPosition, lays the items out left to right at gap spacing and brings the new item into
 * focus. Update toggles the strip with the inventory key and moves focus left or right while it is
 * open, but only while the game is running. Open and Close fade items, text meshes and background
 * together, and the animating flag blocks a new toggle until a fade ends. The list is saved as a
 * comma-separated string of object names and rebuilt by finding those names in the scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InventoryMaster : MonoBehaviour {
  /// <summary>
  /// Set only by the first Awake; the static methods reach the inspector settings such as gap and
  /// the two scales through it.
  /// </summary>
  static InventoryMaster instance;
  /// <summary>
  /// Created in the first Awake, so AddItem and the save methods must run after it.
  /// </summary>
  public static List<InventoryObject> inventoryObjects;
  /// <summary>
  /// Indices 0 to 4 show the focused item's five description lines; index 1 also holds the
  /// empty-inventory message until an item is focused.
  /// </summary>
  public tk2dTextMesh[] textMeshes;
  public GameObject hierarchyGroup;
  public GameObject background;

  [Tooltip ("The scale of an item out of focus.")]
  public float smallScale;
  [Tooltip ("The scale of an item in focus.")]
  public float largeScale;
  [Tooltip ("The gap between each item in the inventory.")]
  public float gap;

  static int currentPosition;
  /// <summary>
  /// Becomes true only when the Open fade has finished, so the strip still counts as closed while
  /// it fades in.
  /// </summary>
  public static bool open;
  bool animating;
  /// <summary>
  /// GoToItem changes only x; Update eases hierarchyGroup toward this position.
  /// </summary>
  static Vector3 targetPosition;

  /// <summary>
  /// Items whose controller-dependent fifth line is refreshed on opening; this is separate from the
  /// static list.
  /// </summary>
  public InventoryObject[] listOfObjects;

  public static void AddItem (InventoryObject item) {
    inventoryObjects.Add (item);
    inventoryObjects.Sort (delegate (InventoryObject x, InventoryObject y) {
      return x.inventoryPosition.CompareTo (y.inventoryPosition);
    });
    int i = 0;
    foreach (InventoryObject inv in inventoryObjects) {
      // Example: with gap 2, the third item sits at x = 4, and y is fixed at -0.8.
      inv.transform.localPosition = new Vector3 (i * instance.gap, -0.8f, 0);
      inv.targetScale = instance.smallScale;
      if (inv == item) {
        // Focusing the new item slides the strip to x = -4 in that example.
        instance.GoToItem (i);
      }
      i++;
    }
  }

  void Awake () {
    if (instance == null) {
      instance = this;
      inventoryObjects = new List<InventoryObject> ();
      currentPosition = 0;
      targetPosition = hierarchyGroup.transform.localPosition;
      foreach (tk2dTextMesh textMesh in textMeshes) {
        textMesh.color = new Color (1, 1, 1, 0);
        textMesh.text = "";
      }
      // Shown on the middle line while nothing has been focused.
      textMeshes[1].text = GameMaster.textDisplay.textDictionary["m_inventoryempty"] as string;
    }
  }

  public void GoToItem (int position) {
    inventoryObjects[currentPosition].targetScale = smallScale;
    currentPosition = position;
    InventoryObject target = inventoryObjects[currentPosition];
    // Negating the item's x centres it, because the group moves left by as much as the item sits
    // right.
    targetPosition.x = -target.transform.localPosition.x;
    target.targetScale = largeScale;
    textMeshes[0].text = target.inventoryDescription1;
    textMeshes[1].text = target.inventoryDescription2;
    textMeshes[2].text = target.inventoryDescription3;
    textMeshes[3].text = target.inventoryDescription4;
    textMeshes[4].text = target.inventoryDescription5;
  }

  void Update() {
    if (GameMaster.gameState == GameMaster.GameState.RUNNING) {
      if (open) {
        if (InputMaster.targetInput == InputMaster.TargetInput.INVENTORY) {
          if (InputMaster.DownKeyInventory && !animating) {
            // Input goes back to the game at once, while the fade keeps running.
            StartCoroutine (Close());
            InputMaster.targetInput = InputMaster.TargetInput.GAME;
          }

          // Left wins if both keys are pressed in the same frame; the bounds keep the index inside
          // the list.
          if (currentPosition > 0 && InputMaster.DownKeyLeft) {
            GoToItem (currentPosition - 1);
          } else if (currentPosition < inventoryObjects.Count - 1 && InputMaster.DownKeyRight) {
          
            GoToItem (currentPosition + 1);
          }
        }
      } else if (InputMaster.targetInput == InputMaster.TargetInput.GAME && PlayerMovement.controlsEnabled) {
        if (!animating) {
          if (InputMaster.DownKeyInventory) {
            UpdateInputText ();
            StartCoroutine (Open ());
            InputMaster.targetInput = InputMaster.TargetInput.INVENTORY;
          }
        }
      }
      // Closes 10% of the remaining distance each frame.
      hierarchyGroup.transform.localPosition = Vector3.Lerp (hierarchyGroup.transform.localPosition, targetPosition, 0.1f);
    }
  }

  IEnumerator Open () {
    animating = true;
    float progress = 0;
    while (progress < 1) {
      // Capping the step makes the last frame land exactly on 1, so the fade takes about one
      // second.
      progress += Mathf.Min (Time.deltaTime, 1 - progress);
      foreach (InventoryObject inv in inventoryObjects) {
        inv.ChangeColor (new Color (1, 1, 1, progress));
      }
      foreach (tk2dTextMesh textMesh in textMeshes) {
        textMesh.color = new Color (1, 1, 1, progress);
      }
      // The background peaks at 0.7 alpha while items and text reach full.
      background.GetComponent<Renderer>().material.color = new Color (0, 0, 0, progress * 0.7f);
      yield return null;
    }
    animating = false;
    open = true;
  }
  IEnumerator Close () {
    animating = true;
    float progress = 1;
    while (progress > 0) {
      progress -= Mathf.Min (Time.deltaTime, progress);
      foreach (InventoryObject inv in inventoryObjects) {
        inv.ChangeColor (new Color (1, 1, 1, progress));
      }
      foreach (tk2dTextMesh textMesh in textMeshes) {
        textMesh.color = new Color (1, 1, 1, progress);
      }
      background.GetComponent<Renderer>().material.color = new Color (0, 0, 0, progress * 0.7f);
      yield return null;
    }
    animating = false;
    open = false;
  }

  public static string InventoryToString () {
    string returnString = "";
    foreach (InventoryObject inv in inventoryObjects) {
      // Object names let StringToInventory find items again; each name ends with a comma, e.g.
      // "key,map,".
      returnString += inv.name;
      returnString += ",";
    }
    Debug.Log ("Saving Inventory:" + returnString);
    return returnString;
  }

  public static void StringToInventory (string inventoryString) {
    if (inventoryString.Length > 1) {
      Debug.Log ("Inventory list on save:" + inventoryString);
      foreach (string s in inventoryString.Split(',')) {
        // Skips the empty piece after the trailing comma.
        if (s.Length > 0) {
          GameObject item = GameObject.Find (s);
          if (item == null) {
            Debug.LogError ("Inventory item changed name:" + s +
                            "\nIgnoring.");
          } else {
            // Going through AddItem leaves the last restored item in focus.
            AddItem(item.GetComponent<InventoryObject>());
          }

        }
      }
    }
  }

  void UpdateInputText () {
    for (int i = 0; i < listOfObjects.Length; i ++) {
      listOfObjects[i].UpdateInputText ();
    }
    // Only the fifth line depends on the controller, so only it is refreshed.
    if (inventoryObjects.Count > 0) {
      InventoryObject target = inventoryObjects[currentPosition];
      textMeshes[4].text = target.inventoryDescription5;
    }
  }

}
