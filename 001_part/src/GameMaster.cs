/*
 * Holds game-wide state in static fields so any script can reach it without a reference: the game
 * state, the persistent controller components, the player lookups, the active font, and the
 * collected songs and pages. The first object with this tag survives scene changes and becomes
 * instance. Static LoadLevel and LoadLevelAsync start their coroutines on it, and its sceneLoaded
 * handler finds the player again and reapplies the chosen font after each load. Awake restores
 * saved PlayerPrefs settings for volume, resolution, shadows, vibration, blur and font, and
 * UpdateFont reapplies the font preference when it changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameMaster : MonoBehaviour
{
    public enum GameState
    {
        RUNNING, MAIN_MENU, LOADING, PAUSED
    };
    /// <summary>
    /// Shared by all scripts. LevelLoad sets it to LOADING and then RUNNING, and the scene-load
    /// handler does nothing while it is MAIN_MENU.
    /// </summary>
    public static GameState gameState;
    /// <summary>
    /// The persistent object that the static methods use to host coroutines and to store song and
    /// page flags. It is set in Awake on the kept object and replaced by SetAsNewInstance.
    /// </summary>
    static private GameMaster instance;
    
    // controllers
    static public ScreenFade screenFade;
    static public GameVolume gameVolume;
    static public GameBrightness gameBrightness;
    static public CheatCodes cheatCodes;
    static public TextDisplay textDisplay;
    static public GameQuit gameQuit;
    /// <summary>
    /// Font given to text meshes. It stays null until the saved font preference is read in Awake or
    /// UpdateFont runs.
    /// </summary>
    static public tk2dFontData currentFont;
    static public tk2dFontData defaultFont;
    static public tk2dFontData simpleFont;
    public tk2dFontData defaultFontAsset;
    public tk2dFontData simpleFontAsset;
    /// <summary>
    /// Letter spacing paired with currentFont: 0 for the default font and 0.05 for the simple font.
    /// </summary>
    static private float fontSpacing;
    public tk2dTextMesh[] textMeshesArray;
    /// <summary>
    /// Static copy of the inspector array textMeshesArray; these are the meshes that UpdateFont
    /// restyles directly.
    /// </summary>
    static public tk2dTextMesh[] textArray;

    // variables
    static public GameObject player;
    static public PlayerMovement playerMovement;
    static public PlayerAnimations playerAnimations;
    static public PlayerFacialAnimations playerFacialAnimations;
    static public GameObject mainCamera;

    public bool hasSong1;
    public bool hasSong2;
    public bool hasSong3;
    public bool hasPage1;
    public bool hasPage2;
    public bool hasPage3;
    public bool hasPage4;
    public bool hasPage5;
    public bool hasPage6;

    /// <summary>
    /// Second GameMaster that ChangeToFDGM activates and hands control to.
    /// </summary>
    public GameMaster fdGM;

    private void Awake()
    {
        defaultFont = defaultFontAsset;
        simpleFont = simpleFontAsset;
        // Any other live object with the same tag means a copy already exists, so this one removes
        // itself. The static font fields above are still overwritten by the copy first.
        if (GameObject.FindGameObjectsWithTag(gameObject.tag).Length > 1)
        {
            Destroy(gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject);
            // Only the kept object registers its handler and text meshes, so a copy that destroys
            // itself leaves neither behind.
            SceneManager.sceneLoaded += OnLevelFinishedLoading;
            textArray = textMeshesArray;

            instance = this;

            screenFade = GetComponent<ScreenFade>();
            gameVolume = GetComponent<GameVolume>();
            gameBrightness = GetComponent<GameBrightness>();

            player = GameObject.FindGameObjectWithTag("Player");
            if (player != null)
            {
                playerMovement = player.GetComponent<PlayerMovement>();
                playerAnimations = player.GetComponent<PlayerAnimations>();
            }

            Application.targetFrameRate = 60;
            QualitySettings.vSyncCount = 1;
            Cursor.visible = false;

            // volume
            if (PlayerPrefs.HasKey("MasterVolume"))
            {
                gameVolume.SetMasterVolume(PlayerPrefs.GetInt("MasterVolume"));
            }

            // resolution
            if (PlayerPrefs.HasKey("ResolutionWidth"))
            {
                int i = 0;
                // Only a saved size found in the supported list is applied, and always fullscreen.
                // A size listed with several refresh rates, such as 1920x1080 at both 60 and 144
                // Hz, matches more than once and is set again on each match.
                for (i = 0; i < Screen.resolutions.Length; i++)
                {
                    if (PlayerPrefs.GetInt("ResolutionWidth") == Screen.resolutions[i].width && PlayerPrefs.GetInt("ResolutionHeight")==Screen.resolutions[i].height)
                    {
                        Screen.SetResolution(Screen.resolutions[i].width, Screen.resolutions[i].height, true);
                        screenFade.ResetResolution();
                    }
                }
            }

            // shadows
            if (PlayerPrefs.HasKey("shadows"))
            {
                // A shadow distance of 0 turns shadows off; any nonzero saved value restores a
                // distance of 20.
                if (PlayerPrefs.GetInt("shadows")==0)
                {
                    QualitySettings.shadowDistance = 0f;
                }
                else
                {
                    QualitySettings.shadowDistance = 20f;
                }
            }
            // vibrate
            if (PlayerPrefs.HasKey("vibrate"))
            {
                if (PlayerPrefs.GetInt("vibrate") == 0)
                {
                    InputMaster.vibrateIsOn = false;
                }
                else
                {
                    InputMaster.vibrateIsOn = true;
                }
            }
            // filters
            if (PlayerPrefs.HasKey("blur"))
            {
                if (PlayerPrefs.GetInt("blur") == 0)
                {
                    CameraControl.blurEnabled=false;
                }
                else
                {
                    CameraControl.blurEnabled = true;
                }
            }

            // font
            if (PlayerPrefs.HasKey("font"))
            {
                // When no font key is saved, currentFont keeps its previous value, which is null
                // unless something set it earlier.
                if (PlayerPrefs.GetInt("font") == 0)
                {
                    currentFont = defaultFont;
                    fontSpacing = 0f;
                }
                else
                {
                    currentFont = simpleFont;
                    fontSpacing = 0.05f;
                }
            }
        }
    }

    /// <summary>
    /// Runs after every scene load except while the game state is MAIN_MENU. The player is a new
    /// object in each scene, so its components are looked up again, and every tk2dTextMesh found in
    /// the loaded scene gets the current font and spacing.
    /// </summary>
    private void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
    {
        if (gameState != GameState.MAIN_MENU)
        {
            player = GameObject.FindGameObjectWithTag("Player");
            if (player != null)
            {
                playerMovement = player.GetComponent<PlayerMovement>();
                playerAnimations = player.GetComponent<PlayerAnimations>();
            }
            
            // FindObjectsOfType returns only active objects, so meshes that are inactive at load
            // time keep their own font.
            tk2dTextMesh[] textMeshes=FindObjectsOfType< tk2dTextMesh> ();

            if (textMeshes != null)
            {
                for (int i = 0; i < textMeshes.Length; i++)
                {
                    textMeshes[i].font = currentFont;
                    textMeshes[i].Spacing = fontSpacing;
                }
            }
        }
    }

    /// <summary>
    /// Reads the font preference again; a missing key reads as 0 and selects the default font. It
    /// then restyles only textArray, and other meshes in the scene are restyled the next time the
    /// sceneLoaded handler runs.
    /// </summary>
    static public void UpdateFont()
    {
        if (PlayerPrefs.GetInt("font") == 0)
        {
            GameMaster.currentFont = GameMaster.defaultFont;
            GameMaster.fontSpacing = 0f;
        }
        else
        {
            GameMaster.currentFont = GameMaster.simpleFont;
            GameMaster.fontSpacing = 0.05f;
        }

        for (int i = 0; i < textArray.Length; i++)
        {
            GameMaster.textArray[i].font =currentFont;
            GameMaster.textArray[i].Spacing = fontSpacing;
        }
    }

    static public tk2dFontData GetFont()
    {
        return GameMaster.currentFont;
    }

    static public float GetFontSpacing ()
    {
        return fontSpacing;
    }

    /// <summary>
    /// Entry point for a faded scene change. The coroutine runs on instance, which survives the
    /// load, so it can still fade back in afterwards.
    /// </summary>
    static public void LoadLevel(string levelName, Color fadeColor, float fadeOutTime, float fadeInTime, bool fadeSound = false)
    {
        instance.StartCoroutine(instance.LevelLoad(levelName, fadeColor, fadeOutTime, fadeInTime, fadeSound));
    }

    /// <summary>
    /// Hands control to fdGM. It is activated and made the instance before the load coroutine is
    /// created, so instance.LevelLoad builds the coroutine on fdGM, which also hosts it. Destroying
    /// this object afterwards therefore does not stop the load.
    /// </summary>
    public void ChangeToFDGM(string levelName, Color fadeColor, float fadeOutTime, float fadeInTime, bool fadeSound = false)
    {
        fdGM.gameObject.SetActive(true);
        fdGM.SetAsNewInstance();
        fdGM.StartCoroutine(instance.LevelLoad(levelName, fadeColor, fadeOutTime, fadeInTime, fadeSound));
        Destroy(gameObject);
    }
    //Every slide menu needs to be deactivated before calling this coroutine.

    private IEnumerator LevelLoad(string levelName, Color fadeColor, float fadeOutTime, float fadeInTime, bool fadeSound)
    {
        // LOADING covers the fade out and the load. For example, with fadeOutTime 1 and fadeInTime
        // 0.5, the screen darkens for one second and then the scene loads. The fade in is started
        // but not waited for, so RUNNING is set at once while the screen is still clearing.
        gameState = GameState.LOADING;

        screenFade.FadeOut(fadeOutTime, fadeColor);
        if (fadeSound)
        {
            gameVolume.FadeOut(fadeOutTime);
        }
        
        yield return new WaitForSeconds(fadeOutTime);

        Application.LoadLevel(levelName);

        screenFade.FadeIn(fadeInTime, fadeColor);
        if (fadeSound)
        {
            gameVolume.FadeIn(fadeInTime);
        }

        gameState = GameState.RUNNING;
    }

    //Cargar Asyncronamente
    static public void LoadLevelAsync(string levelName, float interval)
    {
        instance.StartCoroutine(instance.LevelLoadAsync(levelName, interval));
    }

    /// <summary>
    /// Loading starts at once but activation is held back, so the scene loads in the background for
    /// interval seconds. For example, an interval of 2 keeps the current scene on screen for at
    /// least two seconds before the switch.
    /// </summary>
    private IEnumerator LevelLoadAsync(string levelName, float interval)
    {
        AsyncOperation loading = Application.LoadLevelAsync(levelName);
        loading.allowSceneActivation = false;

        yield return new WaitForSeconds(interval);

        // cargar el nivel asincronamente
        gameState = GameState.LOADING;
        loading.allowSceneActivation = true;
        gameState = GameState.RUNNING;
    }

    /// <summary>
    /// Numbers other than 1 to 3 are ignored, and so is any call made before an instance exists.
    /// </summary>
    static public void GiveSong(int songNumber)
    {
        if (instance != null)
        {
            switch (songNumber)
            {
                case 1:
                    instance.hasSong1 = true;
                    break;
                case 2:
                    instance.hasSong2 = true;
                    break;
                case 3:
                    instance.hasSong3 = true;
                    break;
            }
        }
    }

    /// <summary>
    /// Clears the flag that GiveSong sets, with the same range and the same check for a missing
    /// instance.
    /// </summary>
    static public void TakeSong(int songNumber)
    {
        if (instance != null)
        {
            switch (songNumber)
            {
                case 1:
                    instance.hasSong1 = false;
                    break;
                case 2:
                    instance.hasSong2 = false;
                    break;
                case 3:
                    instance.hasSong3 = false;
                    break;
            }
        }
    }

    /// <summary>
    /// Returns false for any number outside 1 to 3.
    /// </summary>
    static public bool HasSong(int songNumber)
    {
        switch (songNumber)
        {
            case 1:
                return instance.hasSong1;
            case 2:
                return instance.hasSong2;
            case 3:
                return instance.hasSong3;
            default:
                return false;
        }
    }

    /// <summary>
    /// Sets one of six page flags; any other number leaves every flag unchanged.
    /// </summary>
    static public void GivePage(int pageNumber)
    {
        switch (pageNumber)
        {
            case 1:
                instance.hasPage1 = true;
                break;
            case 2:
                instance.hasPage2 = true;
                break;
            case 3:
                instance.hasPage3 = true;
                break;
            case 4:
                instance.hasPage4 = true;
                break;
            case 5:
                instance.hasPage5 = true;
                break;
            case 6:
                instance.hasPage6 = true;
                break;
        }
    }

    /// <summary>
    /// Returns false for numbers outside 1 to 6.
    /// </summary>
    static public bool HasPage(int pageNumber)
    {
        switch (pageNumber)
        {
            case 1:
                return instance.hasPage1;
            case 2:
                return instance.hasPage2;
            case 3:
                return instance.hasPage3;
            case 4:
                return instance.hasPage4;
            case 5:
                return instance.hasPage5;
            case 6:
                return instance.hasPage6;
            default:
                return false;
        }
    }

    /// <summary>
    /// Called by ChangeToFDGM so that, from then on, static calls and song and page flags go
    /// through this object.
    /// </summary>
    public void SetAsNewInstance()
    {
        instance = this;
    }
}
