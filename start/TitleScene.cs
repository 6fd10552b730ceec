// The game's first scene, built as Unity would load it: the persistent GameMaster object (with the cutscenes'
// screen text and bar), the Rewired InputManager, Steam's manager with the game's stats and achievements,
// and the title menu. The start runs it, and the tests reuse it.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Item = TitleMenuControls.TitleMenuItem;
using Group = TitleMenuControls.TitleMenuGroup;

public static class TitleScene
{
    public const string name = "title";

    public static tk2dFontData defaultFont = new tk2dFontData { name = "default" };
    public static tk2dFontData simpleFont = new tk2dFontData { name = "simple" };

    /// <summary>Registers the scene's builder and the project's legacy Input Manager buttons and axes.</summary>
    public static void Register()
    {
        Host.scenes[name] = Build;
        Host.buttons["Activate"] = new[] { KeyCode.Space };
        Host.buttons["PlaySong1"] = new[] { KeyCode.Q };
        Host.axes["Horizontal"] = new[] { KeyCode.LeftArrow, KeyCode.RightArrow };
    }

    static void Build()
    {
        // Rewired's manager comes first, so ReInput is ready when InputMaster wakes.
        new GameObject("Rewired Input Manager").AddComponent<Rewired.InputManager>();

        GameObject master = new GameObject("GameMaster");
        master.tag = "GameMaster";
        GameMaster gameMaster = master.AddComponent<GameMaster>();
        master.AddComponent<ScreenFade>();
        master.AddComponent<GameVolume>();
        master.AddComponent<GameBrightness>();
        TextDisplay textDisplay = master.AddComponent<TextDisplay>();
        textDisplay.languageFiles = new TextAsset[3];
        string[] languages = { "English", "Portuguese", "Russian" };
        for (int i = 0; i < languages.Length; i++)
            textDisplay.languageFiles[i] = new TextAsset(File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Languages", languages[i] + ".txt")));
        master.AddComponent<InputMaster>();
        // The cutscenes' screen text, a text mesh that fades the way a world caption does, and the bar behind it.
        tk2dTextMesh caption = Text("ScreenText", master.transform, 0f);
        caption.gameObject.AddComponent<Renderer>().enabled = false;
        textDisplay.screenText = caption.gameObject.AddComponent<WorldTextMesh>();
        textDisplay.blackBar = Child("BlackBar", master.transform).AddComponent<Renderer>();
        textDisplay.blackBar.material.color = new Color(0f, 0f, 0f, 0f);
        // Unity leaves the Update order of objects open. Here the menu's object comes before the quit
        // dialog's, so the press that closes the dialog is not read again by the menu.
        GameObject menu = new GameObject("TitleMenu");

        GameObject quit = Child("QuitDialog", master.transform);
        quit.AddComponent<Renderer>().material.color = new Color(0f, 0f, 0f, 0f);
        GameQuit gameQuit = quit.AddComponent<GameQuit>();
        gameQuit.question = Text("Question", quit.transform, 0f).gameObject;
        gameQuit.questionTextID = "m_quitQuestion";
        gameQuit.yes = Text("Yes", quit.transform, 0f).gameObject;
        gameQuit.yesTextID = "m_yes";
        gameQuit.no = Text("No", quit.transform, 0f).gameObject;
        gameQuit.noTextID = "m_no";
        gameQuit.cursorMove = new AudioClip[0];
        gameQuit.cursorAccept = new AudioClip[0];

        gameMaster.defaultFontAsset = defaultFont;
        gameMaster.simpleFontAsset = simpleFont;
        gameMaster.textMeshesArray = master.GetComponentsInChildren<tk2dTextMesh>(true);

        // Steam's manager wakes first, so the stats object finds Steam initialised. A copy of the pair
        // in a later load of this scene goes away with the manager's own copy.
        GameObject steam = new GameObject("SteamManager");
        steam.AddComponent<SteamManager>();
        steam.AddComponent<SteamStatsAndAchievements>();

        BuildMenu(menu);
    }

    static void BuildMenu(GameObject menu)
    {
        GameObject music = new GameObject("MenuMusic");
        music.AddComponent<AudioSource>();
        AudioVolumeControl menuMusic = music.AddComponent<AudioVolumeControl>();

        TitleMenuControls controls = menu.AddComponent<TitleMenuControls>();
        controls.audioSource = menu.AddComponent<AudioSource>();
        controls.menuMusic = menuMusic;
        controls.cursorMove = new AudioClip[0];
        controls.cursorAccept = new AudioClip[0];
        List<TitleMenuControls.ExtraObject> extras = new List<TitleMenuControls.ExtraObject>();

        Group main = Page(menu, "MainGroup", Group.Implementation.MAIN_GROUP,
            Entry("Start", "m_start", Item.Implementation.START),
            Entry("Prologue", "m_prologue", Item.Implementation.PROLOGUE),
            Entry("Options", "m_options", Item.Implementation.OPTIONS),
            Entry("Credits", "m_credits", Item.Implementation.CREDITS),
            Entry("Exit", "m_exit", Item.Implementation.EXIT));
        Group save = Page(menu, "SaveGroup", Group.Implementation.SAVE_GROUP,
            Entry("Save1", "m_save1", Item.Implementation.SAVE_1, true),
            Entry("Save2", "m_save2", Item.Implementation.SAVE_2, true),
            Entry("Save3", "m_save3", Item.Implementation.SAVE_3, true),
            Entry("Return", "m_return", Item.Implementation.SAVE_RETURN));
        Group saveMan = Page(menu, "SaveManGroup", Group.Implementation.SAVEMAN_GROUP,
            Entry("Continue", "m_continue", Item.Implementation.SAVEMAN_CONTINUE),
            Entry("Erase", "m_erase", Item.Implementation.SAVEMAN_ERASE),
            Entry("Return", "m_return", Item.Implementation.SAVEMAN_RETURN));
        Group saveMan2 = Page(menu, "SaveManGroup2", Group.Implementation.SAVEMAN_GROUP,
            Entry("Yes", "m_yes", Item.Implementation.SAVEMAN_YES),
            Entry("No", "m_no", Item.Implementation.SAVEMAN_NO));
        extras.Add(Extra(saveMan2, "EraseQuestion", "m_eraseQuestion"));
        Group options = Page(menu, "OptionsGroup", Group.Implementation.OPTIONS_GROUP,
            Entry("Volume", "m_volume", Item.Implementation.OPTIONS_VOLUME, true),
            Entry("Brightness", "m_brightness", Item.Implementation.OPTIONS_BRIGHTNESS, true),
            Entry("Resolution", "m_resolution", Item.Implementation.OPTIONS_RESOLUTION, true),
            Entry("Shadows", "m_shadows", Item.Implementation.OPTIONS_SHADOWS, true),
            Entry("Vibrate", "m_vibrate", Item.Implementation.OPTIONS_VIBRATE, true),
            Entry("Font", "m_font", Item.Implementation.OPTIONS_FONT, true),
            Entry("Language", "m_language", Item.Implementation.OPTIONS_LANGUAGE, true),
            Entry("Controls", "m_controls", Item.Implementation.OPTIONS_CONTROLS),
            Entry("Return", "m_return", Item.Implementation.OPTIONS_RETURN));
        Group keys = Page(menu, "ControlsGroup", Group.Implementation.CONTROL_GROUP,
            Entry("Up", "m_up", Item.Implementation.CONTROL_UP, true),
            Entry("Down", "m_down", Item.Implementation.CONTROL_DOWN, true),
            Entry("Left", "m_left", Item.Implementation.CONTROL_LEFT, true),
            Entry("Right", "m_right", Item.Implementation.CONTROL_RIGHT, true),
            Entry("Activate", "m_activate", Item.Implementation.CONTROL_ACTIVATE, true),
            Entry("Song1", "m_song1", Item.Implementation.CONTROL_SONG1, true),
            Entry("Song2", "m_song2", Item.Implementation.CONTROL_SONG2, true),
            Entry("Song3", "m_song3", Item.Implementation.CONTROL_SONG3, true),
            Entry("Inventory", "m_inventory", Item.Implementation.CONTROL_INVENTORY, true),
            Entry("Escape", "m_escape", Item.Implementation.CONTROL_ESCAPE, true),
            Entry("Return", "m_return", Item.Implementation.CONTROL_RETURN));
        Group credits = Page(menu, "CreditsGroup", Group.Implementation.CREDITS_GROUP,
            Entry("Return", "m_return", Item.Implementation.CREDITS_RETURN));
        extras.Add(Extra(credits, "Thanks", "m_thanks"));

        // The first group is the page shown on start; the others wait inactive.
        controls.menuGroups = new[] { main, save, saveMan, saveMan2, options, keys, credits };
        controls.extraObjects = extras.ToArray();
        for (int i = 1; i < controls.menuGroups.Length; i++) controls.menuGroups[i].goupObject.SetActive(false);
    }

    class ItemSpec { public string name, key; public Item.Implementation implementation; public bool pair; }

    static ItemSpec Entry(string name, string key, Item.Implementation implementation, bool pair = false)
    {
        return new ItemSpec { name = name, key = key, implementation = implementation, pair = pair };
    }

    /// <summary>A menu page: its object, and one text mesh per item (and one for its value), linked up and down in order.</summary>
    static Group Page(GameObject menu, string groupName, Group.Implementation implementation, params ItemSpec[] specs)
    {
        GameObject page = Child(groupName, menu.transform);
        Item[] items = new Item[specs.Length];
        for (int i = 0; i < specs.Length; i++)
        {
            items[i] = new Item
            {
                name = specs[i].name,
                languageFileItem = specs[i].key,
                implementation = specs[i].implementation,
                itemObject = Text(specs[i].name, page.transform, 1f).gameObject,
                pairObject = specs[i].pair ? Text(specs[i].name + "Value", page.transform, 1f).gameObject : null,
                previousItem = i > 0 ? specs[i - 1].name : "",
                nextItem = i + 1 < specs.Length ? specs[i + 1].name : ""
            };
        }
        return new Group { goupObject = page, name = groupName, implementation = implementation, menuItems = items };
    }

    static TitleMenuControls.ExtraObject Extra(Group group, string objectName, string key)
    {
        return new TitleMenuControls.ExtraObject { itemObject = Text(objectName, group.goupObject.transform, 1f).gameObject, languageFileItem = key };
    }

    static GameObject Child(string objectName, Transform parent)
    {
        GameObject go = new GameObject(objectName);
        go.transform.parent = parent;
        return go;
    }

    static tk2dTextMesh Text(string objectName, Transform parent, float alpha)
    {
        tk2dTextMesh mesh = Child(objectName, parent).AddComponent<tk2dTextMesh>();
        mesh.color = new Color(1f, 1f, 1f, alpha);
        mesh.font = defaultFont;
        return mesh;
    }

    /// <summary>What the screen would show: the fade overlay, if any, and each visible text mesh's text with its alpha
    /// (and "simple" when it is in the simple font).</summary>
    public static string Screen()
    {
        List<string> parts = new List<string>();
        foreach (KeyValuePair<Rect, Color> d in Host.drawn)
            if (d.Value.a >= 0.05f) parts.Add(string.Format(CultureInfo.InvariantCulture, "[fade {0:0.0}]", d.Value.a));
        foreach (tk2dTextMesh t in Object.FindObjectsOfType<tk2dTextMesh>())
            if (t.color.a >= 0.05f && !string.IsNullOrEmpty(t.text))
                parts.Add(string.Format(CultureInfo.InvariantCulture, "{0} {1:0.0}{2}", t.text, t.color.a, t.font == simpleFont ? " simple" : ""));
        return string.Join(" | ", parts);
    }
}
