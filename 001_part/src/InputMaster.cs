/*
 * Turns Rewired input for player 0 into static flags that other scripts read each frame: DownKey
 * values are true only on the frame a button is pressed, and HoldKey values stay true while it is
 * held. Update also works out which kind of controller was used last and stores it in ctrlType,
 * which CtrlVibrate checks. targetInput tells the game, the inventory and the quit dialog which of
 * them should react. A separate static table of KeyCode bindings is loaded from PlayerPrefs in
 * Awake and edited by ReplaceKey; Update reads buttons by Rewired action name and does not consult
 * that table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Rewired;

public class InputMaster : MonoBehaviour
{
    public enum CtrlType
    {
        KEYBOARD, XBOX, PS, GENERIC
    };
    /// <summary>
    /// Static, so it starts as KEYBOARD and changes only when Update sees a keyboard or a joystick
    /// as the last active controller.
    /// </summary>
    public static CtrlType ctrlType;

    private Guid joystickXbox360 = new Guid("d74a350e-fe8b-4e9e-bbcd-efff16d34115");
    private Guid joystickXboxOne = new Guid("19002688-7406-4f4a-8340-8d25335406c8");
    private Guid joystickPS2 = new Guid("c3ad3cad-c7cf-4ca8-8c2e-e3df8d9960bb");
    private Guid joystickPS3 = new Guid("71dfe6c8-9e81-428f-a58e-c7e664b7fbed");
    private Guid joystickPS4 = new Guid("cd9718bf-a87a-44bc-8716-60a0def28a9f");

    /// <summary>
    /// Set from the saved preference by GameMaster, and stays false when no preference is saved.
    /// </summary>
    public static bool vibrateIsOn;

    /// <summary>
    /// Maps ten binding names, such as upKey, to KeyCodes. It is rebuilt on every Awake.
    /// </summary>
    private static IDictionary<String, KeyCode> keycodes;

    // keyboard input
    public static bool HoldKeyUp; // up key is being held down
    public static bool DownKeyUp; // up key has been pressed
    public static bool HoldKeyDown;
    public static bool DownKeyDown;
    public static bool HoldKeyLeft;
    public static bool DownKeyLeft;
    public static bool HoldKeyRight;
    public static bool DownKeyRight;
    public static bool HoldKeyActivate;
    public static bool DownKeyActivate;
    public static bool HoldKeySong1;
    public static bool DownKeySong1;
    public static bool HoldKeySong2;
    public static bool DownKeySong2;
    public static bool HoldKeySong3;
    public static bool DownKeySong3;
    public static bool HoldKeyInventory;
    public static bool DownKeyInventory;
    public static bool HoldKeyEsc;
    public static bool DownKeyEsc;

    //Cambio de input
    public enum TargetInput { GAME, INVENTORY, QUIT}
    /// <summary>
    /// Set to GAME in Awake; GameQuit switches it to QUIT and back.
    /// </summary>
    public static TargetInput targetInput;

    //input de rewired
    Player playerInput;

    Controller activeController;

    // Use this for initialization
    void Awake()
    {
        playerInput = ReInput.players.GetPlayer(0);
        targetInput = TargetInput.GAME;

        keycodes = new Dictionary<String, KeyCode>();
        // A saved string that is not a KeyCode name makes Enum.Parse throw, and the bindings after
        // it are then not loaded.
        if (PlayerPrefs.HasKey("upKey"))
        {
            keycodes.Add("upKey",(KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("upKey")));
        }
        else
        {
            keycodes.Add("upKey", KeyCode.UpArrow);
        }

        if (PlayerPrefs.HasKey("downKey"))
        {
            keycodes.Add("downKey", (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("downKey")));
        }
        else
        {
            keycodes.Add("downKey", KeyCode.DownArrow);
        }

        if (PlayerPrefs.HasKey("leftKey"))
        {
            keycodes.Add("leftKey", (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("leftKey")));
        }
        else
        {
            keycodes.Add("leftKey", KeyCode.LeftArrow);
        }

        if (PlayerPrefs.HasKey("rightKey"))
        {
            keycodes.Add("rightKey", (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("rightKey")));
        }
        else
        {
            keycodes.Add("rightKey", KeyCode.RightArrow);
        }

        if (PlayerPrefs.HasKey("activateKey"))
        {
            keycodes.Add("activateKey", (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("activateKey")));
        }
        else
        {
            keycodes.Add("activateKey", KeyCode.Space);
        }

        if (PlayerPrefs.HasKey("song1Key"))
        {
            keycodes.Add("song1Key", (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("song1Key")));
        }
        else
        {
            keycodes.Add("song1Key", KeyCode.Q);
        }

        if (PlayerPrefs.HasKey("song2Key"))
        {
            keycodes.Add("song2Key", (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("song2Key")));
        }
        else
        {
            keycodes.Add("song2Key", KeyCode.W);
        }

        if (PlayerPrefs.HasKey("song3Key"))
        {
            keycodes.Add("song3Key", (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("song3Key")));
        }
        else
        {
            keycodes.Add("song3Key", KeyCode.E);
        }

        if (PlayerPrefs.HasKey("inventoryKey"))
        {
            keycodes.Add("inventoryKey", (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("inventoryKey")));
        }
        else
        {
            keycodes.Add("inventoryKey", KeyCode.I);
        }
        if (PlayerPrefs.HasKey("escape"))
        {
            keycodes.Add("escape", (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("escape")));
        }
        else
        {
            keycodes.Add("escape", KeyCode.Escape);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // When no controller has been used yet, the keyboard becomes the active controller but
        // ctrlType is left unchanged. Controller types other than keyboard and joystick also leave
        // it unchanged.
        activeController = playerInput.controllers.GetLastActiveController();

        if (activeController == null)
        {
            activeController = playerInput.controllers.Keyboard;
        }
        else if (activeController.type == ControllerType.Keyboard)
        {
            if (ctrlType != CtrlType.KEYBOARD)
            {
                Debug.Log("keyboard active");
                ctrlType = CtrlType.KEYBOARD;
            }
        }
        else if (activeController.type == ControllerType.Joystick)
        {
            // Known pads are told apart by Rewired's hardware type GUID, and any joystick matching
            // none of the stored GUIDs counts as GENERIC. Each log line is written only when the
            // type changes.
            if (activeController.hardwareTypeGuid == joystickXbox360 || activeController.hardwareTypeGuid == joystickXboxOne)
            {
                if (ctrlType != CtrlType.XBOX)
                {
                    Debug.Log("xbox active");
                    ctrlType = CtrlType.XBOX;
                }
            }
            else if (activeController.hardwareTypeGuid == joystickPS2 || activeController.hardwareTypeGuid == joystickPS3 || activeController.hardwareTypeGuid == joystickPS4)
            {
                if (ctrlType != CtrlType.PS)
                {
                    Debug.Log("ps active");
                    ctrlType = CtrlType.PS;
                }
            }
            else if (ctrlType != CtrlType.GENERIC)
            {
                Debug.Log("generic active");
                ctrlType = CtrlType.GENERIC;
            }
        }

        // Each Down flag is true for one frame per press.
        DownKeyUp = playerInput.GetButtonDown("Up");
        DownKeyDown = playerInput.GetButtonDown("Down");
        DownKeyLeft = playerInput.GetButtonDown("Left");
        DownKeyRight = playerInput.GetButtonDown("Right");
        DownKeyActivate = playerInput.GetButtonDown("Activate");
        DownKeySong1 = playerInput.GetButtonDown("Song1");
        DownKeySong2 = playerInput.GetButtonDown("Song2");
        DownKeySong3 = playerInput.GetButtonDown("Song3");
        DownKeyEsc = playerInput.GetButtonDown("Escape");
        DownKeyInventory = playerInput.GetButtonDown("Inventory");

            // Held state is tracked for the four direction keys and for Activate, whose release the
            // title menu's key rebinding waits for.
            HoldKeyUp = playerInput.GetButton("Up");
            HoldKeyDown = playerInput.GetButton("Down");
            HoldKeyLeft = playerInput.GetButton("Left");
            HoldKeyRight = playerInput.GetButton("Right");
            HoldKeyActivate = playerInput.GetButton("Activate");
    }

    static public void CtrlVibrate(float intensity, float duration)
    {
        // Vibrates only a pad, only when the setting is on, using motor 0 for duration seconds.
        if (ctrlType != CtrlType.KEYBOARD && vibrateIsOn)
        {
            Rewired.ReInput.players.GetPlayer(0).SetVibration(0, intensity, duration);
        }
    }

    /// <summary>
    /// Swaps bindings so that no two names share a key. For example, if upKey is UpArrow and
    /// downKey is DownArrow, ReplaceKey("upKey", DownArrow) finds downKey, gives it UpArrow, and
    /// then sets upKey to DownArrow, saving both in PlayerPrefs.
    /// </summary>
    static public void ReplaceKey(String key, KeyCode newKeyCode)
    {
        //se cambian las llaves
        foreach (KeyValuePair<string, KeyCode> pair in keycodes)
        {
            if (pair.Value == newKeyCode)
            {
                keycodes[pair.Key]= keycodes[key];
                PlayerPrefs.SetString(pair.Key, keycodes[key].ToString());
                // Leaving right after the write keeps the enumerator from advancing over the
                // changed dictionary. Only the first name holding newKeyCode is swapped.
                break;
            }
        }

        keycodes[key] = newKeyCode;
        PlayerPrefs.SetString(key, keycodes[key].ToString());

    }

    /// <summary>
    /// Throws KeyNotFoundException for a name that is not in keycodes, such as one outside the ten
    /// set up in Awake.
    /// </summary>
    static public KeyCode GetKeyCode(String key)
    {
        return keycodes[key];
    }
}
