/*
 * Runs the title screen menus: pages of tk2d text meshes with one page shown at a time, where the
 * highlighted item is at full alpha and the rest are faded. Update reads InputMaster each frame
 * and moves the highlight along the name links between items. It also calls the item's left, right
 * or return delegate, which AssignImplementation built from the item's enum. Page changes go
 * through a fade coroutine that blocks input and calls the old page's Deactivation before the new
 * page's Activation. Static methods reach the scene object through the instance set in Awake, so
 * they must not run before it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;

public class TitleMenuControls : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and used by every static method here; if a second TitleMenuControls wakes, the
    /// later one replaces it.
    /// </summary>
    private static TitleMenuControls instance;
    /// <summary>
    /// Gate for all input in Update. It is cleared during page fades, the first two seconds after
    /// Awake, key capture, and level loading, and set again by SwitchMenuCR, DoneLoading and OnGUI.
    /// </summary>
    private static bool controlsEnabled;
    /// <summary>
    /// This is an index into Screen.resolutions, or its length while the running resolution is not
    /// listed. The options page sets it on entry, the left and right actions change it, and it is
    /// applied only when the options page is left.
    /// </summary>
    public static int resolutionIndex;
    /// <summary>
    /// Highlighting changes only alpha: the selected item is opaque white and the others are white
    /// at 0.2 alpha.
    /// </summary>
    private Color fullColor;
    private Color fadedColor;

    [Tooltip("The menu groups.")]
    public TitleMenuGroup[] menuGroups;
    /// <summary>
    /// Only this page's items react to input. It is chosen by name in SwitchMenuCR, and each page
    /// keeps its own currentItem while hidden.
    /// </summary>
    private TitleMenuGroup currentGroup;

    [Tooltip("Extra objects that change string when language changes.")]
    public ExtraObject[] extraObjects;

    [Tooltip("Sound that plays when a cursor button is pressed.")]
    public AudioClip[] cursorMove;
    [Tooltip("Sound that plays when the activation button is pressed.")]
    public AudioClip[] cursorAccept;
    [Tooltip("Main menu music to disable after loading a save.")]
    public AudioVolumeControl menuMusic;

    public AudioSource audioSource;
    /// <summary>
    /// Name of the binding being captured; OnGUI passes it to InputMaster.ReplaceKey with the
    /// pressed KeyCode.
    /// </summary>
    public static string keyName;
    /// <summary>
    /// Set by the CONTROL_GROUP page's AssignImplementation. OnGUI calls its Activation after a key
    /// is captured so that the labels show the new binding; it stays null if no page has that
    /// implementation.
    /// </summary>
    public static TitleMenuGroup controlGroup;
    /// <summary>
    /// True from StartListening until OnGUI has stored a key.
    /// </summary>
    public static bool isListening;
    /// <summary>
    /// Blocks capture until the activate key that started listening is released. After a capture,
    /// it keeps menu input off until the new key is released too.
    /// </summary>
    public static bool activatedPressed;

    /// <summary>
    /// Item delegates call this; the coroutine runs on the scene instance because static code
    /// cannot start one itself.
    /// </summary>
    public static void SwitchMenu(string menuGroup, bool firstElement = true)
    {
        instance.StartCoroutine(instance.SwitchMenuCR(menuGroup, firstElement));
    }

    /// <summary>
    /// Fades to black over 0.5 s, swaps pages while the screen is dark, and fades back in over 0.5
    /// s. If no page has the given name, currentGroup stays the old page, which is then
    /// reactivated. With firstElement false the page's remembered item stays highlighted, so going
    /// back to a parent page leaves the cursor where it was.
    /// </summary>
    IEnumerator SwitchMenuCR(string menuGroup, bool firstElement = true)
    {
        GameMaster.screenFade.FadeOut(0.5f, Color.black);
        // Input is off for the whole second of fading, so a held key cannot act on a half-switched
        // page.
        controlsEnabled = false;
        yield return new WaitForSeconds(0.5f);
        // Deactivation runs before the lookup; for the options page, this is where the chosen
        // resolution is applied and saved.
        currentGroup.goupObject.SetActive(false);
        currentGroup.Deactivation();
        // Linear search by name; if two pages share a name, the first in the array wins.
        foreach (TitleMenuControls.TitleMenuGroup titleMenuGroupAux in menuGroups)
        {
            if (titleMenuGroupAux.name == menuGroup)
            {
                currentGroup = titleMenuGroupAux;
                break;
            }
        }
        Debug.Log("switch menu halfway");
        currentGroup.goupObject.SetActive(true);
        currentGroup.Activation();
        if (firstElement)
        {
            // The previously remembered item is faded before the jump to item 0, otherwise two
            // items would be left at full alpha.
            currentGroup.currentItem.itemObject.GetComponent<tk2dTextMesh>().color = fadedColor;
            if (currentGroup.currentItem.pairObject != null)
            {
                currentGroup.currentItem.pairObject.GetComponent<tk2dTextMesh>().color = fadedColor;
            }
            currentGroup.currentItem = currentGroup.menuItems[0];
            currentGroup.currentItem.itemObject.GetComponent<tk2dTextMesh>().color = fullColor;
            if (currentGroup.currentItem.pairObject != null)
            {
                currentGroup.currentItem.pairObject.GetComponent<tk2dTextMesh>().color = fullColor;
            }
        }
        GameMaster.screenFade.FadeIn(0.5f, Color.black);
        yield return new WaitForSeconds(0.5f);
        controlsEnabled = true;
        Debug.Log("switch menu completed");
    }

    /// <summary>
    /// The order matters. The instance is stored first because ChangeLanguage reads it. All texts
    /// are then set in the stored language, every item is faded and given its delegates, and the
    /// first page opens on its first item. Input stays off for two seconds, until DoneLoading runs.
    /// </summary>
    private void Awake()
    {
        instance = this;
        GameMaster.gameState = GameMaster.GameState.MAIN_MENU;
        this.fullColor = Color.white;
        this.fadedColor = new Color(1f, 1f, 1f, 0.2f);

        int index;
        // On a first run the Language key is created with 0, so later GetInt calls read a stored
        // value. In both branches the first entry of menuGroups becomes the start page.
        if (PlayerPrefs.HasKey("Language"))
        {
            index = 0;
            ChangeLanguage();
        }
        else
        {
            PlayerPrefs.SetInt("Language", 0);
            index = 0;
            ChangeLanguage();
        }

        foreach (TitleMenuControls.TitleMenuGroup titleMenuGroupAux in menuGroups)
        {
            foreach (TitleMenuControls.TitleMenuItem itemAux in titleMenuGroupAux.menuItems)
            {
                // Every item starts faded. The only one brightened below is the start page's first
                // item; its pairObject is left faded until a move or page switch.
                itemAux.itemObject.GetComponent<tk2dTextMesh>().color = fadedColor;
                if (itemAux.pairObject != null)
                {
                    itemAux.pairObject.GetComponent<tk2dTextMesh>().color = fadedColor;
                }
                // Each item gets its delegates before its page does. The page's
                // AssignImplementation then points currentItem at menuItems[0], which throws on a
                // page with no items.
                itemAux.AssignImplementation();
            }
            titleMenuGroupAux.AssignImplementation();
        }
        // menuGroups must not be empty, since element 0 is the start page.
        currentGroup = menuGroups[index];
        currentGroup.currentItem = currentGroup.menuItems[0];
        currentGroup.currentItem.itemObject.GetComponent<tk2dTextMesh>().color = fullColor;
        controlsEnabled = false;
        // Invoke calls DoneLoading by name after two seconds, so renaming that method would stop
        // input from ever being enabled.
        Invoke("DoneLoading", 2f);
    }

    /// <summary>
    /// An empty clip array plays nothing. Otherwise a random clip is played at a random pitch
    /// between 0.6 and 1.2 and a random volume between 0.7 and 1.0, so repeated presses sound
    /// slightly different. The integer Random.Range excludes its upper bound, so the index stays
    /// within the array.
    /// </summary>
    private void PlayAudio(AudioClip[] clipArray)
    {
        if (clipArray.Length != 0)
        {
            audioSource.clip = clipArray[UnityEngine.Random.Range(0, clipArray.Length)];
            audioSource.pitch = UnityEngine.Random.Range(0.6f, 1.2f);
            audioSource.volume = UnityEngine.Random.Range(0.7f, 1.0f);
            audioSource.Play();
        }
    }

    /// <summary>
    /// Runs only while InputMaster targets GAME and controls are enabled. Up and down are
    /// exclusive, and left and right are exclusive. Activation is checked separately, so if a move
    /// and an activation happen in the same frame, the activation acts on the item just moved to.
    /// </summary>
    private void Update()
    {
        if (InputMaster.targetInput == InputMaster.TargetInput.GAME)
        {
            if (controlsEnabled)
            {
                // Moves to the item named by previousItem. The sound plays even if no item has
                // that name, and in that case the highlight stays put. Wrapping from top to bottom
                // exists only if the names in the inspector link that way.
                if (InputMaster.DownKeyUp)
                {
                    PlayAudio(cursorMove);
                    foreach (TitleMenuControls.TitleMenuItem titleMenuItemAux in currentGroup.menuItems)
                    {
                        if (titleMenuItemAux.name == currentGroup.currentItem.previousItem)
                        {
                            currentGroup.currentItem.itemObject.GetComponent<tk2dTextMesh>().color = fadedColor;
                            if (currentGroup.currentItem.pairObject != null)
                            {
                                currentGroup.currentItem.pairObject.GetComponent<tk2dTextMesh>().color = fadedColor;
                            }
                            currentGroup.currentItem = titleMenuItemAux;
                            currentGroup.currentItem.itemObject.GetComponent<tk2dTextMesh>().color = fullColor;
                            if (currentGroup.currentItem.pairObject != null)
                            {
                                currentGroup.currentItem.pairObject.GetComponent<tk2dTextMesh>().color = fullColor;
                            }
                            break;
                        }
                    }
                }
                else if (InputMaster.DownKeyDown)
                {
                    PlayAudio(cursorMove);
                    foreach (TitleMenuControls.TitleMenuItem titleMenuItemAux in currentGroup.menuItems)
                    {
                        if (titleMenuItemAux.name == currentGroup.currentItem.nextItem)
                        {
                            currentGroup.currentItem.itemObject.GetComponent<tk2dTextMesh>().color = fadedColor;
                            if (currentGroup.currentItem.pairObject != null)
                            {
                                currentGroup.currentItem.pairObject.GetComponent<tk2dTextMesh>().color = fadedColor;
                            }
                            currentGroup.currentItem = titleMenuItemAux;
                            currentGroup.currentItem.itemObject.GetComponent<tk2dTextMesh>().color = fullColor;
                            if (currentGroup.currentItem.pairObject != null)
                            {
                                currentGroup.currentItem.pairObject.GetComponent<tk2dTextMesh>().color = fullColor;
                            }
                            break;
                        }
                    }
                }
                // The accept sound plays even for items whose left or right delegate is empty.
                if (InputMaster.DownKeyLeft)
                {
                    PlayAudio(cursorAccept);
                    currentGroup.currentItem.ActionLeft();
                }
                else if (InputMaster.DownKeyRight)
                {
                    PlayAudio(cursorAccept);
                    currentGroup.currentItem.ActionRight();
                }
                // The Return key always activates, in addition to whatever key is bound to
                // activate.
                if (InputMaster.DownKeyActivate || Input.GetKeyDown(KeyCode.Return))
                {
                    PlayAudio(cursorAccept);
                    currentGroup.currentItem.ActionReturn();
                }
            }
        }
    }

    /// <summary>
    /// Target of the delayed Invoke in Awake.
    /// </summary>
    private void DoneLoading()
    {
        controlsEnabled = true;
    }

    /// <summary>
    /// Rewrites every item and extra object with the current dictionary text and asks gameQuit and
    /// InventoryObject to update their text. Unlike ChangeLanguage, it does not touch the font
    /// setting or the on/off labels. The language-page items call it after storing the chosen
    /// language.
    /// </summary>
    public static void SetInitialLanguage()
    {
        foreach (TitleMenuControls.TitleMenuGroup titleMenuGroupAux in instance.menuGroups)
        {
            foreach (TitleMenuControls.TitleMenuItem titleMenuItemAux in titleMenuGroupAux.menuItems)
            {
                titleMenuItemAux.itemObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary[titleMenuItemAux.languageFileItem] as string;
            }
        }
        foreach (ExtraObject extraObjectAux in instance.extraObjects)
        {
            extraObjectAux.itemObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary[extraObjectAux.languageFileItem] as string;
        }
        GameMaster.gameQuit.ChangeLanguage();
        InventoryObject.ChangeLanguage();
    }

    /// <summary>
    /// Refreshes every text for the current language, then reapplies fonts, then rewrites the
    /// on/off labels in UpdateValues. UpdateValues must come last because the item loop just
    /// overwrote only itemObject texts, and the pair labels still hold words from the previous
    /// language.
    /// </summary>
    public static void ChangeLanguage()
    {
        Debug.Log(PlayerPrefs.GetInt("Language"));
        // Russian stores font 0 before ChangeFont runs. Together with OPTIONS_FONT's right action,
        // which refuses to store 1 while Russian is chosen, the font setting stays 0 for Russian.
        if (PlayerPrefs.GetInt("Language") == (int)TextDisplay.Language.RUSSIAN)
        {
            PlayerPrefs.SetInt("font", 0);
        }
        foreach (TitleMenuControls.TitleMenuGroup titleMenuGroupAux in instance.menuGroups)
        {
            foreach (TitleMenuControls.TitleMenuItem titleMenuItemAux in titleMenuGroupAux.menuItems)
            {
                titleMenuItemAux.itemObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary[titleMenuItemAux.languageFileItem] as string;
            }
        }
        foreach (ExtraObject extraObjectAux in instance.extraObjects)
        {
            extraObjectAux.itemObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary[extraObjectAux.languageFileItem] as string;
        }
        GameMaster.gameQuit.ChangeLanguage();
        InventoryObject.ChangeLanguage();
        ChangeFont();
        UpdateValues();
        Debug.Log("change language completed");
    }

    /// <summary>
    /// Items are matched by their name string ("Shadows", "Font", "Vibrate"), not by
    /// implementation, so renaming an item in the inspector drops it from this refresh. A stored 0
    /// shows the dictionary's off text and any other value shows on; a missing key reads as 0, so
    /// it shows off.
    /// </summary>
    public static void UpdateValues()
    {
        foreach (TitleMenuControls.TitleMenuGroup titleMenuGroupAux in instance.menuGroups)
        {
            foreach (TitleMenuControls.TitleMenuItem titleMenuItemAux in titleMenuGroupAux.menuItems)
            {
                if (titleMenuItemAux.pairObject != null)
                {
                    if (titleMenuItemAux.name == "Shadows")
                    {
                        if (PlayerPrefs.GetInt("shadows") == 0)
                        {
                            titleMenuItemAux.pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_off"] as string;
                        }
                        else
                        {
                            titleMenuItemAux.pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_on"] as string;
                        }
                    }
                    else if (titleMenuItemAux.name == "Font")
                    {
                        if (PlayerPrefs.GetInt("font") == 0)
                        {
                            titleMenuItemAux.pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_off"] as string;
                        }
                        else
                        {
                            titleMenuItemAux.pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_on"] as string;
                        }
                    }
                    else if (titleMenuItemAux.name == "Vibrate")
                    {
                        if (PlayerPrefs.GetInt("vibrate") == 0)
                        {
                            titleMenuItemAux.pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_off"] as string;
                        }
                        else
                        {
                            titleMenuItemAux.pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_on"] as string;
                        }
                    }
                }
            }
        }
        Debug.Log("updatevalues complete");
    }

    /// <summary>
    /// GameMaster.UpdateFont runs first so that GetFont and GetFontSpacing return the current
    /// choice. Those values are then copied onto every item, pair and extra object mesh. The calls
    /// to gameQuit and InventoryObject mean a language change reaches them twice, once from
    /// ChangeLanguage and once here.
    /// </summary>
    public static void ChangeFont()
    {
        GameMaster.UpdateFont();

        foreach (TitleMenuControls.TitleMenuGroup titleMenuGroupAux in instance.menuGroups)
        {
            foreach (TitleMenuControls.TitleMenuItem titleMenuItemAux in titleMenuGroupAux.menuItems)
            {
                titleMenuItemAux.itemObject.GetComponent<tk2dTextMesh>().font = GameMaster.GetFont();
                titleMenuItemAux.itemObject.GetComponent<tk2dTextMesh>().Spacing = GameMaster.GetFontSpacing();
                if (titleMenuItemAux.pairObject != null)
                {
                    titleMenuItemAux.pairObject.GetComponent<tk2dTextMesh>().font = GameMaster.GetFont();
                    titleMenuItemAux.pairObject.GetComponent<tk2dTextMesh>().Spacing = GameMaster.GetFontSpacing();
                }
            }
        }
        foreach (ExtraObject extraObjectAux in instance.extraObjects)
        {
            extraObjectAux.itemObject.GetComponent<tk2dTextMesh>().font = GameMaster.GetFont();
            extraObjectAux.itemObject.GetComponent<tk2dTextMesh>().Spacing = GameMaster.GetFontSpacing();
        }
        GameMaster.gameQuit.ChangeLanguage();
        InventoryObject.ChangeLanguage();

        Debug.Log("changefont complete");
    }

    /// <summary>
    /// Used just before a level load. It fades menuMusic to silence over 1.5 s and then destroys
    /// its GameObject, so it needs menuMusic to be set.
    /// </summary>
    public static void FadeOutMusic()
    {
        instance.StartCoroutine(instance.FadeOutMusicCR());
    }

    IEnumerator FadeOutMusicCR()
    {
        menuMusic.FadeTo(0f, 1.5f);
        yield return new WaitForSeconds(1.5f);
        Destroy(menuMusic.gameObject);
    }

    /// <summary>
    /// Turns menu navigation off and starts a capture that OnGUI completes. activatedPressed starts
    /// true so that the activate press that opened the capture is not itself taken as the new key.
    /// </summary>
    public static void StartListening(string newKeyName)
    {
        controlsEnabled = false;
        keyName = newKeyName;
        isListening = true;
        activatedPressed = true;
    }

    /// <summary>
    /// Key capture runs as a small state machine. (1) While listening, it waits until InputMaster
    /// reports the activate key is no longer held. (2) It takes the first key event with a real
    /// KeyCode, stores it, refreshes the control labels and stops listening. (3) It keeps menu
    /// input off until InputMaster's held flag clears, then re-enables controls. OnGUI can run
    /// several times per frame, and Event.isKey is true for both key-down and key-up events.
    /// </summary>
    private void OnGUI()
    {
        if (isListening)
        {
            if (!activatedPressed)
            {
                Event currentEvent = Event.current;
                if (currentEvent.isKey && currentEvent.keyCode != KeyCode.None)
                {
                    InputMaster.ReplaceKey(keyName, currentEvent.keyCode);
                    // Forcing the held flag true makes step 3 wait for InputMaster to clear it, so
                    // the capturing press does not also act on the menu.
                    InputMaster.HoldKeyActivate = true;
                    controlGroup.Activation();
                    isListening = false;
                    activatedPressed = true;
                }
            }
            else if (!InputMaster.HoldKeyActivate)
            {
                activatedPressed = false;
            }
        }
        else if (activatedPressed && !InputMaster.HoldKeyActivate)
        {
            activatedPressed = false;
            controlsEnabled = true;
        }
    }

    /// <summary>
    /// One menu entry, set up in the inspector. Its text meshes, its name links and its enum are
    /// serialized, while its three delegates are built at runtime by AssignImplementation.
    /// </summary>
    [System.Serializable]
    public class TitleMenuItem
    {
        [Tooltip("The tk2d text mesh associated with this item.")]
        public GameObject itemObject;
        [Tooltip("The second tk2d text mesh associated with this item if applicable.")]
        public GameObject pairObject;
        [Tooltip("Name of this item.")]
        public string name;
        [Tooltip("Name of the next item.")]
        public string nextItem;
        [Tooltip("Name of the previous item.")]
        public string previousItem;
        [Tooltip("Reference to text in language file.")]
        public string languageFileItem;
        /// <summary>
        /// Unity does not serialize delegates, so these stay null until AssignImplementation runs.
        /// Update invokes them without a null check.
        /// </summary>
        public Action ActionLeft;
        public Action ActionRight;
        public Action ActionReturn;

        [Tooltip("The actions associated with this button.")]
        public Implementation implementation;
        /// <summary>
        /// Unity stores enum fields by number. Inserting or reordering members changes which action
        /// the items already set up in the scene get.
        /// </summary>
        public enum Implementation
        {
            CONTINUE,
            START,
            OPTIONS,
            OPTIONS_VOLUME,
            OPTIONS_BRIGHTNESS,
            OPTIONS_RESOLUTION,
            OPTIONS_SHADOWS,
            OPTIONS_VIBRATE,
            OPTIONS_FONT,
            OPTIONS_CONTROLS,
            OPTIONS_LANGUAGE,
            OPTIONS_RETURN,
            CONTROL_RETURN,
            CONTROL_UP,
            CONTROL_DOWN,
            CONTROL_LEFT,
            CONTROL_RIGHT,
            CONTROL_ACTIVATE,
            CONTROL_SONG1,
            CONTROL_SONG2,
            CONTROL_SONG3,
            CONTROL_INVENTORY,
            CONTROL_ESCAPE,
            SAVE_RETURN,
            SAVE_1,
            SAVE_2,
            SAVE_3,
            SAVEMAN_CONTINUE,
            SAVEMAN_ERASE,
            SAVEMAN_YES,
            SAVEMAN_NO,
            SAVEMAN_RETURN,
            CREDITS,
            CREDITS_RETURN,
            EXIT,
            LANGUAGE_ENGLISH,
            LANGUAGE_PORTUGUESE,
            LANGUAGE_RUSSIAN,
            PROLOGUE
        }

        /// <summary>
        /// Every enum member has a case, and each case assigns all three delegates, using empty
        /// ones where a direction does nothing. Update can therefore call them without checks. The
        /// delegates capture this item, so pairObject refers to the item's own value mesh.
        /// </summary>
        public void AssignImplementation()
        {
            switch(implementation)
            {
                case Implementation.CONTINUE:
                ActionLeft = delegate { };
                ActionRight = delegate { };
                ActionReturn = delegate {};
                break;

                case Implementation.START:
                ActionLeft = delegate { };
                ActionRight = delegate { };
                ActionReturn = delegate { TitleMenuControls.SwitchMenu("SaveGroup"); };
                break;

                case Implementation.OPTIONS:
                ActionLeft = delegate { };
                ActionRight = delegate { };
                ActionReturn = delegate { TitleMenuControls.SwitchMenu("OptionsGroup"); };
                break;

                case Implementation.OPTIONS_VOLUME:
                // The bar is drawn from gameMasterVolume after SetMasterVolume has run, so any
                // limit that SetMasterVolume applies is what the bar shows. For example, a volume
                // of 3 shows "lll". The volume is saved to PlayerPrefs only when the options page
                // is left.
                ActionLeft = delegate { GameMaster.gameVolume.SetMasterVolume(GameMaster.gameVolume.gameMasterVolume - 1); string bar = ""; for (int i = 0; i < GameMaster.gameVolume.gameMasterVolume; i++) { bar += "l"; } pairObject.GetComponent<tk2dTextMesh>().text = bar; };
                ActionRight = delegate { GameMaster.gameVolume.SetMasterVolume(GameMaster.gameVolume.gameMasterVolume + 1); string bar = ""; for (int i = 0; i < GameMaster.gameVolume.gameMasterVolume; i++) { bar += "l"; } pairObject.GetComponent<tk2dTextMesh>().text = bar; };
                ActionReturn = delegate {};
                break;

                case Implementation.OPTIONS_BRIGHTNESS:
                ActionLeft = delegate { };
                ActionRight = delegate { };
                ActionReturn = delegate {};
                break;
                
                case Implementation.OPTIONS_RESOLUTION:
                // Left wraps 0 to the last entry. If the running resolution was unlisted, the
                // index equals Length and moves to Length-1: with five resolutions, 5 becomes 4.
                // Right sends any index at or past the last entry to 0, so Length becomes 0. Only
                // the label changes here, and an empty list does nothing.
                ActionLeft = delegate { if (Screen.resolutions.Length > 0) {if (resolutionIndex == 0) {resolutionIndex = Screen.resolutions.Length -1;} else {resolutionIndex--;} pairObject.GetComponent<tk2dTextMesh>().text = string.Concat(Screen.resolutions[resolutionIndex].width.ToString(), "x", Screen.resolutions[resolutionIndex].height.ToString());} };
                ActionRight = delegate { if (Screen.resolutions.Length > 0) {if (resolutionIndex >= Screen.resolutions.Length - 1) {resolutionIndex = 0;} else {resolutionIndex++;} pairObject.GetComponent<tk2dTextMesh>().text = string.Concat(Screen.resolutions[resolutionIndex].width.ToString(), "x", Screen.resolutions[resolutionIndex].height.ToString());} };
                ActionReturn = delegate {};
                break;

                case Implementation.OPTIONS_SHADOWS:
                // The shadow setting takes effect at once through shadowDistance (0 or 20) and is
                // also stored. The options page's Activation builds its label from shadowDistance,
                // while UpdateValues builds it from the stored value.
                ActionLeft = delegate { PlayerPrefs.SetInt("shadows", 0); QualitySettings.shadowDistance = 0f; pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_off"] as string; };
                ActionRight = delegate { PlayerPrefs.SetInt("shadows", 1); QualitySettings.shadowDistance = 20f; pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_on"] as string; };
                ActionReturn = delegate {};
                break;

                case Implementation.OPTIONS_VIBRATE:
                // Stores the vibrate choice and sets InputMaster.vibrateIsOn at once.
                ActionLeft = delegate { PlayerPrefs.SetInt("vibrate", 0); InputMaster.vibrateIsOn = false; pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_off"] as string;};
                ActionRight = delegate { PlayerPrefs.SetInt("vibrate", 1); InputMaster.vibrateIsOn = true; pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_on"] as string; };
                ActionReturn = delegate {};
                break;

                case Implementation.OPTIONS_FONT:
                // Left always stores 0. Right stores 1 only when the stored language is not
                // Russian, and otherwise changes nothing, not even the label.
                ActionLeft = delegate { PlayerPrefs.SetInt("font", 0); ChangeFont(); pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_off"] as string; };
                ActionRight = delegate { if (!(PlayerPrefs.GetInt("Language") == (int)TextDisplay.Language.RUSSIAN)) {PlayerPrefs.SetInt("font", 1); ChangeFont(); pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_on"] as string;}; };
                ActionReturn = delegate {};
                break;
                
                case Implementation.OPTIONS_CONTROLS:
                ActionLeft = delegate { ;};
                ActionRight = delegate { ;};
                ActionReturn = delegate { TitleMenuControls.SwitchMenu("ControlsGroup"); };
                break;

                case Implementation.OPTIONS_LANGUAGE:
                // TextDisplay steps the language by -1 or +1, and the result is stored before
                // ChangeLanguage rebuilds every text. The value label is read after that rebuild,
                // so it shows the new language's own name.
                ActionLeft = delegate { GameMaster.textDisplay.ChangeLanguage(-1); PlayerPrefs.SetInt("Language", (int) TextDisplay.gameLanguage); ChangeLanguage(); pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_languageValue"] as string; };
                ActionRight = delegate { GameMaster.textDisplay.ChangeLanguage(1); PlayerPrefs.SetInt("Language", (int) TextDisplay.gameLanguage); ChangeLanguage(); pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_languageValue"] as string; ; };
                ActionReturn = delegate { ; };
                break;

                case Implementation.OPTIONS_RETURN:
                ActionLeft = delegate { };
                ActionRight = delegate { };
                ActionReturn = delegate { TitleMenuControls.SwitchMenu("MainGroup", false); };
                break;

                case Implementation.CONTROL_RETURN:
                ActionLeft = delegate { };
                ActionRight = delegate { };
                ActionReturn = delegate { TitleMenuControls.SwitchMenu("OptionsGroup", false); };
                break;


                case Implementation.CONTROL_UP:
                ActionLeft = delegate {};
                ActionRight = delegate {};
                // The isListening check keeps a second activation from restarting the capture. The
                // please-select prompt stays until OnGUI's call to controlGroup.Activation
                // replaces it with the new key name. The other binding items differ only in the
                // key name they pass.
                ActionReturn = delegate { if(!TitleMenuControls.isListening){TitleMenuControls.StartListening("upKey"); pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_pleaseSelect"] as string;};};
                break;

                case Implementation.CONTROL_DOWN:
                ActionLeft = delegate {};
                ActionRight = delegate {};
                ActionReturn = delegate { if(!TitleMenuControls.isListening){TitleMenuControls.StartListening("downKey"); pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_pleaseSelect"] as string;};};
                break;

                case Implementation.CONTROL_LEFT:
                ActionLeft = delegate {};
                ActionRight = delegate {};
                ActionReturn = delegate { if(!TitleMenuControls.isListening){TitleMenuControls.StartListening("leftKey"); pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_pleaseSelect"] as string;};};
                break;

                case Implementation.CONTROL_RIGHT:
                ActionLeft = delegate {};
                ActionRight = delegate {};
                ActionReturn = delegate { if(!TitleMenuControls.isListening){TitleMenuControls.StartListening("rightKey"); pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_pleaseSelect"] as string;};};
                break;

                case Implementation.CONTROL_ACTIVATE:
                ActionLeft = delegate {};
                ActionRight = delegate {};
                ActionReturn = delegate { if(!TitleMenuControls.isListening){TitleMenuControls.StartListening("activateKey"); pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_pleaseSelect"] as string;};};
                break;

                case Implementation.CONTROL_SONG1:
                ActionLeft = delegate {};
                ActionRight = delegate {};
                ActionReturn = delegate { if(!TitleMenuControls.isListening){TitleMenuControls.StartListening("song1Key"); pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_pleaseSelect"] as string;};};
                break;

                case Implementation.CONTROL_SONG2:
                ActionLeft = delegate {};
                ActionRight = delegate {};
                ActionReturn = delegate { if(!TitleMenuControls.isListening){TitleMenuControls.StartListening("song2Key"); pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_pleaseSelect"] as string;};};
                break;

                case Implementation.CONTROL_SONG3:
                ActionLeft = delegate {};
                ActionRight = delegate {};
                ActionReturn = delegate { if(!TitleMenuControls.isListening){TitleMenuControls.StartListening("song3Key"); pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_pleaseSelect"] as string;};};
                break;

                case Implementation.CONTROL_INVENTORY:
                ActionLeft = delegate {};
                ActionRight = delegate {};
                ActionReturn = delegate { if(!TitleMenuControls.isListening){TitleMenuControls.StartListening("inventoryKey"); pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_pleaseSelect"] as string;};};
                break;

                case Implementation.CONTROL_ESCAPE:
                ActionLeft = delegate {};
                ActionRight = delegate {};
                ActionReturn = delegate { if(!TitleMenuControls.isListening){TitleMenuControls.StartListening("escape"); pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_pleaseSelect"] as string;};};
                break;

                // Goes back to the main page with its cursor kept.
                case Implementation.SAVE_RETURN:
                ActionLeft = delegate { };
                ActionRight = delegate { };
                ActionReturn = delegate { };
                ActionReturn = delegate { TitleMenuControls.SwitchMenu("MainGroup", false); };
                break;

                case Implementation.SAVE_1:
                ActionLeft = delegate { };
                ActionRight = delegate { };
                // Records slot 1 as current. A slot at the PROLOGUE stage starts its scene
                // directly with two-second fades, and input stays off while the scene loads; any
                // other stage opens the continue/erase page. SAVE_2 and SAVE_3 differ only in the
                // slot number and field.
                ActionReturn = delegate { SaveGame.currentSave = 1; if (SaveGame.save1 == SaveGame.Stage.PROLOGUE) {GameMaster.LoadLevel(SaveGame.StageSceneName(SaveGame.save1), Color.black, 2f, 2f); TitleMenuControls.controlsEnabled = false;} else {TitleMenuControls.SwitchMenu("SaveManGroup");}};
                break;

                case Implementation.SAVE_2:
                ActionLeft = delegate { };
                ActionRight = delegate { };
                ActionReturn = delegate { SaveGame.currentSave = 2; if (SaveGame.save2 == SaveGame.Stage.PROLOGUE) {GameMaster.LoadLevel(SaveGame.StageSceneName(SaveGame.save2), Color.black, 2f, 2f); TitleMenuControls.controlsEnabled = false;} else {TitleMenuControls.SwitchMenu("SaveManGroup");}};
                break;

                case Implementation.SAVE_3:
                ActionLeft = delegate { };
                ActionRight = delegate { };
                ActionReturn = delegate { SaveGame.currentSave = 3; if (SaveGame.save3 == SaveGame.Stage.PROLOGUE) {GameMaster.LoadLevel(SaveGame.StageSceneName(SaveGame.save3), Color.black, 2f, 2f); TitleMenuControls.controlsEnabled = false;} else {TitleMenuControls.SwitchMenu("SaveManGroup");}};
                break;

                case Implementation.SAVEMAN_CONTINUE:
                ActionLeft = delegate { };
                ActionRight = delegate { };
                // Loads the saved pages, blocks input and fades out the menu music, then loads the
                // scene for the current slot. A currentSave outside 1 to 3 loads nothing, and
                // input stays off.
                ActionReturn = delegate { SaveGame.LoadPages(); TitleMenuControls.controlsEnabled = false; TitleMenuControls.FadeOutMusic(); if (SaveGame.currentSave == 1) {GameMaster.LoadLevel(SaveGame.StageSceneName(SaveGame.save1), Color.black, 2f, 2f);} else if (SaveGame.currentSave == 2) {GameMaster.LoadLevel(SaveGame.StageSceneName(SaveGame.save2), Color.black, 2f, 2f);} else if (SaveGame.currentSave == 3) {GameMaster.LoadLevel(SaveGame.StageSceneName(SaveGame.save3), Color.black, 2f, 2f);}};
                break;

                case Implementation.SAVEMAN_ERASE:
                ActionLeft = delegate { };
                ActionRight = delegate { };
                // Opens the confirmation page before anything is erased.
                ActionReturn = delegate { TitleMenuControls.SwitchMenu("SaveManGroup2"); };
                break;

                case Implementation.SAVEMAN_YES:
                ActionLeft = delegate { };
                ActionRight = delegate { };
                // Erases the current slot and reloads the save data, then returns to the slot
                // page; that page's Activation loads again and relabels all three slots.
                ActionReturn = delegate { SaveGame.EraseSave(); SaveGame.Load();  TitleMenuControls.SwitchMenu("SaveGroup", false); };
                break;

                case Implementation.SAVEMAN_NO:
                ActionLeft = delegate { };
                ActionRight = delegate { };
                // Declining goes back to the continue/erase page with its cursor kept.
                ActionReturn = delegate { TitleMenuControls.SwitchMenu("SaveManGroup", false); };
                break;

                case Implementation.SAVEMAN_RETURN:
                ActionLeft = delegate { };
                ActionRight = delegate { };
                ActionReturn = delegate { TitleMenuControls.SwitchMenu("SaveGroup", false); };
                break;

                case Implementation.CREDITS:
                ActionLeft = delegate { };
                ActionRight = delegate { };
                ActionReturn = delegate { TitleMenuControls.SwitchMenu("CreditsGroup"); };
                break;

                case Implementation.CREDITS_RETURN:
                ActionLeft = delegate { };
                ActionRight = delegate { };
                ActionReturn = delegate { TitleMenuControls.SwitchMenu("MainGroup", false); };
                break;

                case Implementation.EXIT:
                ActionLeft = delegate { };
                ActionRight = delegate { };
                // Application.Quit has no effect inside the Unity editor.
                ActionReturn = delegate {Application.Quit();};
                break;

                case Implementation.LANGUAGE_ENGLISH:
                ActionLeft = delegate { };
                ActionRight = delegate { };
                // SwitchMenu runs its coroutine only up to the first wait, so the language is
                // stored and the texts rewritten while the screen fades out. The Portuguese and
                // Russian entries step TextDisplay by +1 and -1 from its current language, not to
                // a fixed language.
                ActionReturn = delegate { TitleMenuControls.SwitchMenu("MainGroup"); PlayerPrefs.SetInt("Language", (int) TextDisplay.gameLanguage); SetInitialLanguage(); };
                break;

                case Implementation.LANGUAGE_PORTUGUESE:
                ActionLeft = delegate { };
                ActionRight = delegate { };
                ActionReturn = delegate { TitleMenuControls.SwitchMenu("MainGroup"); GameMaster.textDisplay.ChangeLanguage(1); PlayerPrefs.SetInt("Language", (int) TextDisplay.gameLanguage); SetInitialLanguage();};
                break;

                case Implementation.LANGUAGE_RUSSIAN:
                ActionLeft = delegate { };
                ActionRight = delegate { };
                ActionReturn = delegate { TitleMenuControls.SwitchMenu("MainGroup"); GameMaster.textDisplay.ChangeLanguage(-1); PlayerPrefs.SetInt("Language", (int) TextDisplay.gameLanguage); SetInitialLanguage(); };
                break;

                case Implementation.PROLOGUE:
                ActionLeft = delegate { };
                ActionRight = delegate { };
                // Starts a fixed scene without using any save slot, with the same input block and
                // music fade as continuing a save.
                ActionReturn = delegate 
                {
                    controlsEnabled = false;
                    FadeOutMusic();
                    GameMaster.LoadLevel("15a_quarto", Color.black, 2f, 2f);
                };
                break;
            }
        }
    }
    
    /// <summary>
    /// One menu page, set up in the inspector. goupObject is shown and hidden on page switches, and
    /// currentItem remembers the cursor while the page is hidden.
    /// </summary>
    [System.Serializable]
    public class TitleMenuGroup
    {
        [Tooltip("The group object associated to this group.")]
        public GameObject goupObject;

        [Tooltip("The group's name.")]
        public string name;

        [Tooltip("The group's items.")]
        public TitleMenuItem[] menuItems;
        /// <summary>
        /// AssignImplementation overwrites this in Awake, so a value set in the inspector is not
        /// used.
        /// </summary>
        [Tooltip("The group's current item. You cannot modify this attribute.")]
        public TitleMenuItem currentItem;

        [Tooltip("The actions associated with this group.")]
        public Implementation implementation;
        public Action Activation;
        public Action Deactivation;
        /// <summary>
        /// Stored by number like the item enum, so reordering it changes the behaviour of pages
        /// already set up.
        /// </summary>
        public enum Implementation
        {
            MAIN_GROUP,
            SAVE_GROUP,
            SAVEMAN_GROUP,
            OPTIONS_GROUP,
            CONTROL_GROUP,
            CREDITS_GROUP,
            LANGUAGE_GROUP
        }

        /// <summary>
        /// Resets the cursor to the first item, then builds the page's Activation and Deactivation;
        /// all seven enum members have a case. Activation runs each time SwitchMenuCR shows the
        /// page, not in Awake, so the start page's Activation is not called at startup.
        /// </summary>
        public void AssignImplementation()
        {
            currentItem = menuItems[0];
            switch(implementation)
            {
                case Implementation.MAIN_GROUP:
                Activation = delegate { };
                Deactivation = delegate { };
                break;

                case Implementation.OPTIONS_GROUP:
                Activation = delegate
                {
                    // This finds the index of the running resolution in Screen.resolutions, or its
                    // length if it is absent. Leaving the page without changes then reapplies nothing.
                    resolutionIndex = 0;
                    if (Screen.resolutions.Length > 0)
                    {
                        resolutionIndex = 0;

                        while (resolutionIndex < Screen.resolutions.Length)
                        {
                            if (Screen.currentResolution.width == Screen.resolutions[resolutionIndex].width)
                            {
                                if (Screen.currentResolution.height == Screen.resolutions[resolutionIndex].height)
                                {
                                    break;
                                }
                            }

                            resolutionIndex++;
                        }
                        // Every value label is refreshed from live settings each time the page
                        // opens. This loop is inside the check for a non-empty resolution list, so
                        // when that list is empty no label is refreshed.
                        foreach (TitleMenuControls.TitleMenuItem optionItemAux in menuItems)
                        {
                            if (optionItemAux.implementation == TitleMenuControls.TitleMenuItem.Implementation.OPTIONS_VOLUME)
                            {
                                string bar = ""; for (int i = 0; i < GameMaster.gameVolume.gameMasterVolume; i++) { bar += "l"; } optionItemAux.pairObject.GetComponent<tk2dTextMesh>().text = bar;
                            }
                            else if (optionItemAux.implementation == TitleMenuControls.TitleMenuItem.Implementation.OPTIONS_BRIGHTNESS)
                            {
                                string bar = ""; for (int i = 0; i < GameMaster.gameVolume.gameMasterVolume; i++) { bar += "l";} optionItemAux.pairObject.GetComponent<tk2dTextMesh>().text = bar;
                            }
                            else if (optionItemAux.implementation == TitleMenuControls.TitleMenuItem.Implementation.OPTIONS_SHADOWS)
                            {                                
                                // The label comes from the live shadowDistance; any value other
                                // than 0 shows on.
                                if (QualitySettings.shadowDistance == 0)
                                {
                                    optionItemAux.pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_off"] as string;
                                }
                                else optionItemAux.pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_on"] as string;
                            }
                            else if (optionItemAux.implementation == TitleMenuControls.TitleMenuItem.Implementation.OPTIONS_VIBRATE)
                            {                                
                                if (InputMaster.vibrateIsOn == false)
                                {
                                    optionItemAux.pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_off"] as string;
                                }
                                else optionItemAux.pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_on"] as string;
                            }
                            else if (optionItemAux.implementation == TitleMenuControls.TitleMenuItem.Implementation.OPTIONS_FONT)
                            {                                
                                
                                // When no font key has been stored, the label is left with
                                // whatever text it had before.
                                if (PlayerPrefs.HasKey("font") == true)
                                {
                                    if (PlayerPrefs.GetInt("font", 0) == 0)
                                    {
                                        optionItemAux.pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_off"] as string;
                                    }
                                    else optionItemAux.pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_on"] as string;
                                }
                            }
                            else if (optionItemAux.implementation == TitleMenuControls.TitleMenuItem.Implementation.OPTIONS_RESOLUTION)
                            {
                                // Shows the running resolution, which is not always the entry at
                                // resolutionIndex, since that index is Length when the running
                                // resolution is not listed.
                                optionItemAux.pairObject.GetComponent<tk2dTextMesh>().text = string.Concat(Screen.currentResolution.width.ToString(), "x", Screen.currentResolution.height.ToString());                                
                            }
                            else if (optionItemAux.implementation == TitleMenuControls.TitleMenuItem.Implementation.OPTIONS_LANGUAGE)
                            {
                                optionItemAux.pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_languageValue"] as string;                                
                            }
                        }
                    }
                };
                // A listed resolution is applied only if it differs from the current one, and it is
                // always set fullscreen. The screen fade is reset to the new size. The chosen
                // resolution and the volume are saved each time the page is left; the resolution
                // is saved as chosen, since Unity applies it only after the frame.
                Deactivation = delegate
                {
                    if (resolutionIndex < Screen.resolutions.Length)
                    {
                        if (Screen.currentResolution.width != Screen.resolutions[resolutionIndex].width || Screen.currentResolution.height != Screen.resolutions[resolutionIndex].height)
                        {
                            Screen.SetResolution(Screen.resolutions[resolutionIndex].width, Screen.resolutions[resolutionIndex].height, true);
                            GameMaster.screenFade.ResetResolution();
                        }

                        PlayerPrefs.SetInt("ResolutionWidth", Screen.resolutions[resolutionIndex].width);
                        PlayerPrefs.SetInt("ResolutionHeight", Screen.resolutions[resolutionIndex].height);
                    }
                    PlayerPrefs.SetInt("MasterVolume", GameMaster.gameVolume.gameMasterVolume);
                };
                break;

                case Implementation.CONTROL_GROUP:
                // Writes each binding's KeyCode name, for example "Space", into the matching
                // item's value label. OnGUI calls this again after a capture.
                Activation = delegate
                {
                    foreach (TitleMenuControls.TitleMenuItem item in menuItems)
                    {
                        if (item.implementation == TitleMenuControls.TitleMenuItem.Implementation.CONTROL_UP)
                        {
                            item.pairObject.GetComponent<tk2dTextMesh>().text = InputMaster.GetKeyCode("upKey").ToString();
                        }
                        else if (item.implementation == TitleMenuControls.TitleMenuItem.Implementation.CONTROL_DOWN)
                        {
                            item.pairObject.GetComponent<tk2dTextMesh>().text = InputMaster.GetKeyCode("downKey").ToString();
                        }
                        else if (item.implementation == TitleMenuControls.TitleMenuItem.Implementation.CONTROL_LEFT)
                        {
                            item.pairObject.GetComponent<tk2dTextMesh>().text = InputMaster.GetKeyCode("leftKey").ToString();
                        }
                        else if (item.implementation == TitleMenuControls.TitleMenuItem.Implementation.CONTROL_RIGHT)
                        {
                            item.pairObject.GetComponent<tk2dTextMesh>().text = InputMaster.GetKeyCode("rightKey").ToString();
                        }
                        else if (item.implementation == TitleMenuControls.TitleMenuItem.Implementation.CONTROL_ACTIVATE)
                        {
                            item.pairObject.GetComponent<tk2dTextMesh>().text = InputMaster.GetKeyCode("activateKey").ToString();
                        }
                        else if (item.implementation == TitleMenuControls.TitleMenuItem.Implementation.CONTROL_SONG1)
                        {
                            item.pairObject.GetComponent<tk2dTextMesh>().text = InputMaster.GetKeyCode("song1Key").ToString();
                        }
                        else if (item.implementation == TitleMenuControls.TitleMenuItem.Implementation.CONTROL_SONG2)
                        {
                            item.pairObject.GetComponent<tk2dTextMesh>().text = InputMaster.GetKeyCode("song2Key").ToString();
                        }
                        else if (item.implementation == TitleMenuControls.TitleMenuItem.Implementation.CONTROL_SONG3)
                        {
                            item.pairObject.GetComponent<tk2dTextMesh>().text = InputMaster.GetKeyCode("song3Key").ToString();
                        }
                        else if (item.implementation == TitleMenuControls.TitleMenuItem.Implementation.CONTROL_INVENTORY)
                        {
                            item.pairObject.GetComponent<tk2dTextMesh>().text = InputMaster.GetKeyCode("inventoryKey").ToString();
                        }
                        else if (item.implementation == TitleMenuControls.TitleMenuItem.Implementation.CONTROL_ESCAPE)
                        {
                            item.pairObject.GetComponent<tk2dTextMesh>().text = InputMaster.GetKeyCode("escape").ToString();
                        }
                    }
                };
                Deactivation = delegate { };
                // If more than one page has this implementation, the last one in menuGroups order
                // becomes controlGroup.
                controlGroup = this;
                break;

                case Implementation.CREDITS_GROUP:
                Activation = delegate {};
                Deactivation = delegate {};
                break;

                case Implementation.SAVE_GROUP:
                // Reloads save data each time the page opens, so slot labels show the latest stage
                // names, including right after an erase. The three checks are separate ifs, so
                // each item is tested against all three slots.
                Activation = delegate
                {
                    SaveGame.Load();
                    foreach (TitleMenuControls.TitleMenuItem item in menuItems)
                    {
                        if (item.implementation == TitleMenuControls.TitleMenuItem.Implementation.SAVE_1)
                        {
                            item.pairObject.GetComponent<tk2dTextMesh>().text = SaveGame.StageName(SaveGame.save1);
                        }
                        if (item.implementation == TitleMenuControls.TitleMenuItem.Implementation.SAVE_2)
                        {
                            item.pairObject.GetComponent<tk2dTextMesh>().text = SaveGame.StageName(SaveGame.save2);
                        }
                        if (item.implementation == TitleMenuControls.TitleMenuItem.Implementation.SAVE_3)
                        {
                            item.pairObject.GetComponent<tk2dTextMesh>().text = SaveGame.StageName(SaveGame.save3);
                        }
                    }
                };
                Deactivation = delegate { };
                break;

                case Implementation.SAVEMAN_GROUP:
                Activation = delegate { };
                Deactivation = delegate { };
                break;
                
                case Implementation.LANGUAGE_GROUP:
                Activation = delegate { };
                Deactivation = delegate { };
                break;

            }
        }
    }

    /// <summary>
    /// A text mesh that receives only translated text and the current font; it is never highlighted
    /// and takes no input.
    /// </summary>
    [System.Serializable]
    public class ExtraObject
    {
        [Tooltip("The tk2d text mesh associated with this item.")]
        public GameObject itemObject;
        [Tooltip("Reference to text in language file.")]
        public string languageFileItem;
    }
}
