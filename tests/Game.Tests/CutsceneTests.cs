/*
 * Runs cutscene scripts through CutsceneTrigger and checks each action's effect on the level. The
 * tests cover every action in one script, both read line by line by Run and after Convert has
 * turned the script into a command list. They also cover logged errors for bad lines, songs and
 * pages, props that play a clip or toggle when activated, and the hero starting a cutscene by
 * walking into its trigger. Cutscene loads a level from a build callback plus the trigger. World
 * supplies the hero, a camera, the inventory and the props that the actions look up by name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CutsceneTests : Level
{
    /// <summary>A joystick that keeps the last motor level it was sent.</summary>
    class Pad : Rewired.Joystick
    {
        /// <summary>
        /// The test reads this to prove that ACTION_VIBRATE reached the joystick.
        /// </summary>
        public float level;
        /// <summary>
        /// The motor index and duration are ignored; only the level is kept.
        /// </summary>
        public override void SetVibration(int motorIndex, float motorLevel, float duration) { level = motorLevel; }
    }

    /// <summary>Loads a level that build fills, with a cutscene trigger holding these lines, as a level holds it.</summary>
    static CutsceneTrigger Cutscene(Action build, params string[] lines)
    {
        CutsceneTrigger cutscene = null;
        LoadLevel(() =>
        {
            build();
            GameObject trigger = new GameObject("Cutscene");
            trigger.AddComponent<BoxCollider>().isTrigger = true;
            cutscene = trigger.AddComponent<CutsceneTrigger>();
            // Lines are joined with bare newlines; the converted run later swaps in CRLF to show
            // that both split alike.
            cutscene.cutsceneData = new TextAsset(string.Join("\n", lines)) { name = "scene" };
            // The command list starts empty, and Convert is what fills it.
            cutscene.commandList = new List<CutsceneCommand>();
        });
        return cutscene;
    }

    static GameObject Prop(string name, params Type[] components) { return new GameObject(name, components); }

    static T Get<T>(string name) { return GameObject.Find(name).GetComponent<T>(); }

    /// <summary>The hero with his face, a still camera, the inventory with one item, and the props the actions name.</summary>
    static void World()
    {
        Hero().gravity = 0f;
        PlayerFacialAnimations face = Prop("Face", typeof(Renderer), typeof(PlayerFacialAnimations)).GetComponent<PlayerFacialAnimations>();
        // Fear is the one expression ACTION_PLAYER_FACIAL_EXPRESSION Fear can pick; its texture
        // becomes the face's main texture.
        face.facialExpressions = new[] { new PlayerFacialAnimations.FacialExpression { name = "Fear", texture = new Texture2D(1, 1) } };
        GameObject camera = Prop("Main Camera", typeof(CameraControl));
        camera.tag = "MainCamera";
        // Because the camera does not follow the hero, the positions set by SETPOS and FOCUS can
        // be asserted exactly.
        camera.GetComponent<CameraControl>().baseStatic = true;
        InventoryMaster inventory = Prop("Inventory", typeof(InventoryMaster)).GetComponent<InventoryMaster>();
        inventory.hierarchyGroup = Prop("Items");
        inventory.textMeshes = new tk2dTextMesh[5];
        for (int i = 0; i < 5; i++) inventory.textMeshes[i] = Prop("Line" + i, typeof(tk2dTextMesh)).GetComponent<tk2dTextMesh>();
        InventoryObject key = Prop("Key", typeof(tk2dSprite), typeof(InventoryObject)).GetComponent<InventoryObject>();
        key.inventoryDescription1ID = key.inventoryDescription2ID = key.inventoryDescription3ID = key.inventoryDescription4ID = key.inventoryDescription5ID = "";
        // Spot at (10, 0, 0) is where WARP sends the hero and SETPOS sends the camera. Peak at (0,
        // 8, -10) is the FOCUS target.
        Prop("Spot").transform.position = new Vector3(10f, 0f, 0f);
        Prop("Peak").transform.position = new Vector3(0f, 8f, -10f);
        Prop("Button", typeof(Animation), typeof(ButtonAnim));
        Prop("Door");
        Prop("Rock");
        Prop("Bird").transform.parent = Prop("Cage").transform;
        // Bird starts inactive under Cage, so GameObject.Find sees it only after
        // ACTION_OBJECT_ENABLE Cage.
        GameObject.Find("Bird").SetActive(false);
        Prop("Caption", typeof(tk2dTextMesh), typeof(Renderer), typeof(WorldTextMesh)).GetComponent<tk2dTextMesh>().color = new Color(1f, 1f, 1f, 0f);
        Prop("Dust", typeof(ParticleSystem), typeof(ParticleActivation));
        Prop("Bell", typeof(AudioSource)).GetComponent<AudioSource>().clip = new AudioClip();
        MusicBehaviour layer = Prop("Layer", typeof(AudioSource), typeof(MusicBehaviour)).GetComponent<MusicBehaviour>();
        // Layer is already active. After the two seconds run before the cutscene its volume is 0,
        // and ACTION_MUSIC_RESET brings it back to 1.
        layer.activated = true;
        layer.eventFadeInterval = 1.5f;
        layer.eventFadeOutTime = layer.eventFadeInTime = 0.1f;
        Prop("Ambience", typeof(AudioSource), typeof(AudioVolumeControl));
    }

    /// <summary>
    /// Uses each action kind once, and includes a comment line and an empty line among them.
    /// </summary>
    static readonly string[] script =
    {
        "ACTION_PLAYER_SET_STATE Hiding", "ACTION_PLAYER_ANIMATE Looking 1", "ACTION_PLAYER_FACIAL_EXPRESSION Fear",
        "ACTION_PLAYER_ADD_ITEM Key", "ACTION_PLAYER_WARP Spot", "ACTION_PLAYER_GIVE_PAGE 2",
        "ACTION_CAMERA_SETPOS Spot", "ACTION_CAMERA_SHAKE 0.3 0.5",
        "ACTION_OBJECT_ACTIVATE Button", "ACTION_OBJECT_DISABLE Door", "ACTION_OBJECT_ENABLE Cage", "ACTION_OBJECT_DESTROY Rock",
        "ACTION_PARTICLE_BURST Dust 5", "ACTION_PARTICLE_EMIT Dust 20 5", "ACTION_PARTICLE_PAUSE Dust",
        "ACTION_SOUND_PLAY Bell", "ACTION_MUSIC_RESET Layer", "ACTION_MUSIC_FADETO Ambience 0 0.5",
        "ACTION_UNLOCK_ACH 1", "ACTION_UNLOCK_TIP 1", "ACTION_VIBRATE 0.8 0.5",
        "ACTION_TEXT m_thanks 0.5 0.5 1", "ACTION_TEXT_BAR_DISPLAY 0.5", "ACTION_WORLD_TEXT Caption m_yes 0.5 0.5 1",
        "// the screen is white now", "", "ACTION_FADE_OUT White 0.5", "ACTION_WAIT 1",
        "ACTION_PARTICLE_UNPAUSE Dust", "ACTION_PARTICLE_EMITSTOP Dust", "ACTION_CAMERA_FOCUS Peak 0.5 0.5",
        "ACTION_FADE_IN White 0.5", "ACTION_TEXT_BAR_HIDE 0.5", "ACTION_WAIT 2",
    };

    [Fact]
    public void J11_EveryActionRunsFromTheScriptAndFromItsConvertedList()
    {
        Boot();
        Pad pad = new Pad();
        Rewired.ReInput.players.GetPlayer(0).controllers.Joysticks.Add(pad);
        InputMaster.ctrlType = InputMaster.CtrlType.XBOX;
        InputMaster.vibrateIsOn = true;
        // The load line goes last, so the scene changes only after every other action.
        List<string> lines = new List<string>(script) { "ACTION_LOAD_LEVEL next Black 0.5 0.5 true" };
        CutsceneTrigger cutscene = Cutscene(World, lines.ToArray());
        Host.RunSeconds(2f);
        AudioSource layer = Get<AudioSource>("Layer");
        // Checking the volume here means the later volume of 1 can only come from
        // ACTION_MUSIC_RESET.
        Assert.Equal(0f, layer.volume);

        PlayerMovement hero = GameMaster.playerMovement;
        CameraControl cam = GameMaster.mainCamera.GetComponent<CameraControl>();
        ParticleSystem dust = Get<ParticleSystem>("Dust");
        // The checks that follow run before any frame. So everything ahead of the first
        // ACTION_WAIT is expected to take effect inside Run itself.
        cutscene.Run();
        Assert.False(cutscene.GetComponent<Collider>().enabled);
        Assert.Equal(PlayerMovement.PlayerState.HIDING, hero.playerState);
        Assert.Equal(12, hero.GetComponentInChildren<Animator>().GetInteger("PlaySpecialAnimation"));
        Assert.NotNull(Get<Renderer>("Face").material.mainTexture);
        Assert.Contains(Get<InventoryObject>("Key"), InventoryMaster.inventoryObjects);
        Assert.Equal(new Vector3(10f, 0f, 0f), hero.transform.position);
        Assert.True(GameMaster.HasPage(2));
        Assert.Equal(new Vector3(10f, 0f, 0f), cam.transform.position);
        Assert.Equal(0.3f, cam.shakeIntensity);
        Assert.True(Get<Animation>("Button")["button"].enabled);
        // Door was deactivated, which hides it from GameObject.Find at once. Rock was destroyed,
        // and it is checked only after frames have run, because Unity's Destroy takes effect at
        // the end of the frame.
        Assert.Null(GameObject.Find("Door"));
        Assert.NotNull(GameObject.Find("Bird"));
        // BURST 5 gives five particles, EMIT 20 5 gives an emission rate of 20, and PAUSE leaves
        // the system paused.
        Assert.True(dust.particleCount == 5 && dust.emissionRate == 20f && dust.isPaused);
        Assert.True(Get<AudioSource>("Bell").isPlaying);
        Assert.Equal(0.8f, pad.level);

        // At 0.9 seconds the 0.5-second white fade-out has finished, the screen and world text are
        // showing, and the bar shown by TEXT_BAR_DISPLAY is opaque.
        Host.RunSeconds(0.9f);
        Assert.Null(GameObject.Find("Rock"));
        Assert.Equal(1f, layer.volume);
        Assert.Equal(0f, Get<AudioSource>("Ambience").volume);
        Assert.Equal("[fade 1.0] | Thank you for playing. 1.0 | Yes 1.0", TitleScene.Screen());
        Assert.Equal(1f, GameMaster.textDisplay.blackBar.material.color.a);

        // At 1.9 seconds the one-second wait is over and the actions after it have run. The dust
        // plays with no emission, and the camera has reached Peak.
        Host.RunSeconds(1f);
        Assert.True(dust.isPlaying && dust.emissionRate == 0f);
        Assert.Equal(new Vector3(0f, 8f, -10f), cam.transform.position);
        // By 2.9 seconds the fade-in and the bar hide are over, and the screen is empty.
        Host.RunSeconds(1f);
        Assert.Equal("", TitleScene.Screen());
        Assert.Equal(0f, GameMaster.textDisplay.blackBar.material.color.a);
        // By 4 seconds, the two-second wait and ACTION_LOAD_LEVEL with its 0.5-second fades have
        // switched the scene to next.
        Host.RunSeconds(1.1f);
        Assert.Equal("next", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

        // The converted list, from the script saved with CRLF line endings: every action has its command.
        // It runs as the new scene's fade-in ends, and its fade-out still shows.
        lines[lines.Count - 1] = "ACTION_LOAD_LEVEL_ASYNC later 1";
        // Cutscene(World) gives the trigger no lines. The CRLF data is set afterwards, so only
        // Convert reads it.
        cutscene = Cutscene(World);
        cutscene.cutsceneData = new TextAsset(string.Join("\r\n", lines)) { name = "scene" };
        // Clearing the log leaves only what Convert writes for the check below.
        log.Clear();
        cutscene.Convert();
        // 35 lines, less the comment line and the empty line, leave 33 commands.
        Assert.Equal(33, cutscene.commandList.Count);
        Assert.DoesNotContain(log, l => l.StartsWith("Error"));
        // Resetting the level means 0.8 after the run can only come from the converted
        // ACTION_VIBRATE.
        pad.level = 0f;
        cutscene.Run();
        // Four frames run before the first checks, whereas the script run needed none.
        Host.RunFrames(4);
        Assert.Equal(0.8f, pad.level);
        Assert.Equal(new Vector3(10f, 0f, 0f), GameMaster.mainCamera.transform.position);
        Assert.Equal(new Vector3(10f, 0f, 0f), GameMaster.player.transform.position);
        Assert.Null(GameObject.Find("Door"));
        Assert.Equal(0.3f, GameMaster.mainCamera.GetComponent<CameraControl>().shakeIntensity);
        Host.RunSeconds(0.9f);
        Assert.Equal("[fade 1.0] | Thank you for playing. 1.0 | Yes 1.0", TitleScene.Screen());
        Host.RunSeconds(3.5f);
        // Over these seconds, ACTION_LOAD_LEVEL_ASYNC later 1 has switched the scene.
        Assert.Equal("later", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void HarmlessMistakesAreLoggedAndTheRunGoesOn()
    {
        Boot();
        // Every line but the last carries one mistake, and the last line's effect proves the run
        // went on past all of them. DANCE and BOW name no action, Grey is no colour and hard is no
        // float. 2.5 and two are not ints, Ghost does not exist, and Rock has no child to enable.
        CutsceneTrigger cutscene = Cutscene(World,
            "ACTION_DANCE now", "ACTION_BOW", "ACTION_FADE_OUT Grey 0.5", "ACTION_CAMERA_SHAKE hard 1",
            "ACTION_PARTICLE_BURST Dust 2.5", "ACTION_PLAYER_GIVE_PAGE two", "ACTION_OBJECT_DISABLE Ghost", "ACTION_PLAYER_WARP Ghost", "ACTION_PLAYER_ADD_ITEM Ghost", "ACTION_OBJECT_ENABLE Rock", "ACTION_OBJECT_DISABLE Door");
        cutscene.Run();
        Assert.Null(GameObject.Find("Door"));
        // The single float error comes from CAMERA_SHAKE hard; the two int errors come from BURST
        // 2.5 and GIVE_PAGE two.
        Assert.Single(log.FindAll(l => l == "Error: Expected a float value."));
        Assert.Equal(2, log.FindAll(l => l == "Error: Expected an int value.").Count);
        foreach (string error in new[] { "Action does not exist.", "Color in action ACTION_FADE_OUT Grey 0.5 is incorrect or needs to be implemented.",
            "Object in action ACTION_OBJECT_DISABLE Ghost does not exist or is disabled.", "Destination in action ACTION_PLAYER_WARP Ghost does not exist.",
            "Item in action ACTION_PLAYER_ADD_ITEM Ghost does not exist.", "Error on action ACTION_OBJECT_ENABLE Rock\nTransform child out of bounds" })
            Assert.Contains("Error: " + error, log);

        // Convert logs the same mistakes and keeps a command for each line.
        log.Clear();
        // Here each unknown action is expected to log its own error, and the errors must appear in
        // line order.
        cutscene.cutsceneData = new TextAsset("ACTION_DANCE now\nACTION_BOW\nACTION_PARTICLE_BURST Dust 2.5\nACTION_WORLD_TEXT Ghost m_yes 1 1 1") { name = "scene" };
        cutscene.Convert();
        Assert.Equal(4, cutscene.commandList.Count);
        Assert.Equal(new[] { "Error: Action does not exist.", "Error: Action does not exist.", "Error: Expected an int value.", "Error: Object in action ACTION_WORLD_TEXT Ghost m_yes 1 1 1 does not exist or is disabled." },
            log.FindAll(l => l.StartsWith("Error")));
    }

    [Fact]
    public void J12_SongsAndPagesAreGivenTakenAndShown()
    {
        // room is passed to Cutscene twice, and the second load rebuilds the same props while
        // GameMaster keeps its songs and pages.
        Action room = () =>
        {
            Prop("Instrument", typeof(Renderer), typeof(InstrumentActivation));
            Prop("SongGiver", typeof(SongGiverActivation)).GetComponent<SongGiverActivation>().song = 2;
            Prop("SongTaker", typeof(SongTakerActivation)).GetComponent<SongTakerActivation>().song = 2;
            Prop("DesertSong", typeof(DesertSongGiver));
            GameObject page = Prop("Page", typeof(tk2dSprite), typeof(PageDisplay));
            page.GetComponent<PageDisplay>().pageNumber = 3;
            Prop("Background", typeof(Renderer)).transform.parent = page.transform;
            Prop("RoomPage", typeof(RoomPageDisplay)).GetComponent<RoomPageDisplay>().pageNumber = 3;
        };
        Boot();
        CutsceneTrigger cutscene = Cutscene(room, "ACTION_OBJECT_ACTIVATE Instrument", "ACTION_OBJECT_ACTIVATE SongGiver",
            "ACTION_OBJECT_ACTIVATE DesertSong", "ACTION_OBJECT_ACTIVATE Page", "ACTION_WAIT 2.5",
            "ACTION_OBJECT_ACTIVATE SongTaker", "ACTION_OBJECT_ACTIVATE Page");
        // RoomPage is gone on the first load, before page 3 is held. Once the cutscene has given
        // that page, reloading the room keeps RoomPage.
        Assert.Null(GameObject.Find("RoomPage"));
        tk2dSprite page = Get<tk2dSprite>("Page");
        Renderer background = Get<Renderer>("Background");
        Assert.Equal(0f, page.color.a);

        cutscene.Run();
        Host.RunSeconds(2.1f);
        // Within the 2.5-second wait, songs 1, 2 and 3 and page 3 are held, and the Instrument has
        // removed itself.
        Assert.True(GameMaster.HasSong(1) && GameMaster.HasSong(2) && GameMaster.HasSong(3) && GameMaster.HasPage(3));
        Assert.Null(GameObject.Find("Instrument"));
        Assert.Equal(1f, page.color.a);
        // The page sprite is fully shown while its Background child sits at two-thirds alpha.
        Assert.Equal(2f / 3f, background.material.color.a, 4);

        // After the wait, SongTaker takes song 2 back, and the second Page activation hides both
        // the page and its background.
        Host.RunSeconds(2.5f);
        Assert.False(GameMaster.HasSong(2));
        Assert.Equal(0f, page.color.a);
        Assert.Equal(0f, background.material.color.a);

        Cutscene(room);
        Assert.NotNull(GameObject.Find("RoomPage"));
    }

    [Fact]
    public void J29_EveryPropPlaysItsClipOrTogglesOnActivate()
    {
        (Type type, string clip)[] clips =
        {
            (typeof(ButtonAnim), "button"), (typeof(TotemGaiola), "totemCage"), (typeof(SandAnim), "areia_desaparece"),
            (typeof(DesertDoorBehaviour), "DoorRise"), (typeof(TotemAnimation), "totem_metal"), (typeof(TotemAnimation2), "totem_metal2b"),
            (typeof(TotemAnimation2c), "totem_metal2c"), (typeof(gaiolaCaindo), "gaiolaCaindo"), (typeof(ladderRiseAnim), "ladderRiseAnim"),
            (typeof(ladderFallAnim), "ladderFallAnim"), (typeof(ElevatorRiseAnim), "elevatorRiseAnim"), (typeof(ElevatorFallAnim), "elevatorFallAnim"),
            (typeof(Elevator01Animation), "elevator01_down"), (typeof(Elevator02Animation), "elevator02_down"), (typeof(Elevator03Animation), "elevator03_down"),
            (typeof(Elevator2Animation), "l_elevador_down2"), (typeof(ElevatorAnimation), "l_elevador_down"), (typeof(DesertPuzzleAppear), "puzzle_appear"),
            (typeof(DesertPuzzleComplete), "puzzle_end"), (typeof(PuzzleAnimation), "gears"), (typeof(FD_rotateValvula), "rotateValvula"),
        };
        // Each toggle prop is activated twice, before and after the 4.5-second wait, and each
        // activation gives a different state.
        string[] toggles = { "CaveLadder", "Corpses", "Chest", "Post", "Ways", "InstrumentBird" };
        List<string> lines = new List<string>();
        foreach ((Type type, string clip) p in clips) lines.Add("ACTION_OBJECT_ACTIVATE " + p.type.Name);
        foreach (string name in toggles) lines.Add("ACTION_OBJECT_ACTIVATE " + name);
        lines.AddRange(new[] { "ACTION_OBJECT_ACTIVATE Door", "ACTION_OBJECT_ACTIVATE TotemBird", "ACTION_WAIT 4.5" });
        foreach (string name in toggles) lines.Add("ACTION_OBJECT_ACTIVATE " + name);
        GameObject right = null, left = null, eye = null, chains = null;
        Material doorMaterial = new Material();
        Boot();
        CutsceneTrigger cutscene = Cutscene(() =>
        {
            foreach ((Type type, string clip) p in clips) Prop(p.type.Name, typeof(Animation), p.type);
            Prop("CaveLadder", typeof(Animation), typeof(CaveLadderAnimation));
            Prop("Corpses", typeof(Animation), typeof(CorpsesAnimation));
            Prop("Chest", typeof(Animation), typeof(RuinPuzzleChestActivation)).GetComponent<RuinPuzzleChestActivation>().instrument = Prop("ChestInstrument", typeof(Animation)).GetComponent<Animation>();
            Prop("Post", typeof(tk2dSprite), typeof(DesertDirectionPostBehaviour));
            DesertWaySwitch ways = Prop("Ways", typeof(DesertWaySwitch)).GetComponent<DesertWaySwitch>();
            ways.rightWays = new[] { right = Prop("Right") };
            ways.leftWays = new[] { left = Prop("Left") };
            DoorActivation door = Prop("Door", typeof(Animation), typeof(DoorActivation)).GetComponent<DoorActivation>();
            door.chains = chains = Prop("Chains", typeof(tk2dSprite), typeof(tk2dSpriteAnimator));
            door.shadow = Prop("Shadow", typeof(tk2dSprite));
            door.eyeBalls = new[] { eye = Prop("Eye") };
            door.material = doorMaterial;
            Prop("InstrumentBird", typeof(tk2dSprite), typeof(tk2dSpriteAnimator), typeof(InstrumentBirdActivation)).GetComponent<InstrumentBirdActivation>().birdSong = new AudioClip();
            Prop("TotemBird", typeof(tk2dSpriteAnimator), typeof(TotemBirdActivation)).GetComponent<TotemBirdActivation>().birdSong = new AudioClip();
        }, lines.ToArray());
        Animation chest = Get<Animation>("Chest");
        Animation chestInstrument = Get<Animation>("ChestInstrument");
        tk2dSprite post = Get<tk2dSprite>("Post");
        tk2dSpriteAnimator instrumentBird = Get<tk2dSpriteAnimator>("InstrumentBird"), totemBird = Get<tk2dSpriteAnimator>("TotemBird");

        cutscene.Run();
        // The type name is the assertion message, so a failure names the prop.
        foreach ((Type type, string clip) p in clips) Assert.True(Get<Animation>(p.type.Name)[p.clip].enabled, p.type.Name);
        Assert.True(Get<Animation>("CaveLadder")["ladder_up"].enabled && Get<Animation>("Corpses")["corpo_balancando_esq"].enabled && chest["bau_cylinder"].enabled);
        Assert.Equal("des_vento_topo01", post.spriteName);
        // The first Ways activation shows the left ways and hides the right, and the Door's eye is
        // hidden.
        Assert.True(left.activeSelf && !right.activeSelf && !eye.activeSelf);
        Assert.Equal("doorEyeClose", chains.GetComponent<tk2dSpriteAnimator>().currentClip);
        Assert.Equal("bird_Open", totemBird.currentClip);

        // At 4.2 seconds, before the second round of toggles, the Door is gone, its chains are
        // hidden, its material is opaque and both birds are idle.
        Host.RunSeconds(4.2f);
        Assert.True(GameObject.Find("Door") == null && !chains.activeSelf && doorMaterial.color.a == 1f);
        Assert.Equal("bird_Idle", totemBird.currentClip);
        Assert.Equal("bird_Idle", instrumentBird.currentClip);

        // At 4.6 seconds the wait is over and the second activations have flipped each toggle.
        Host.RunSeconds(0.4f);
        Assert.True(Get<Animation>("CaveLadder")["ladder_down"].enabled && Get<Animation>("Corpses")["corpo_balancando_dir"].enabled && chest["bau_open"].enabled);
        Assert.Equal("des_vento_topo02", post.spriteName);
        Assert.True(right.activeSelf && !left.activeSelf);
        // The chest instrument's clip starts later than the chest's own, so it is off here and on
        // 1.1 seconds afterwards.
        Assert.False(chestInstrument["bau_instrument"].enabled);
        Host.RunSeconds(1.1f);
        Assert.True(chestInstrument["bau_instrument"].enabled);
        Assert.Null(GameObject.Find("InstrumentBird"));
    }

    [Fact]
    public void J11_TheHeroEnteringTheTriggerStartsTheCutscene()
    {
        Boot();
        CutsceneTrigger cutscene = null;
        LoadLevel(() =>
        {
            PlayerMovement hero = HeroAt(0f);
            Box("Floor", -10f, -1f, 10f, 0f);
            new GameObject("Door");
            cutscene = Trigger<CutsceneTrigger>(2f, 0f, 3f, 2f);
            cutscene.triggerer = hero.gameObject;
            cutscene.cutsceneData = new TextAsset("ACTION_OBJECT_DISABLE Door") { name = "door" };
        });
        // Half a second spent standing outside the trigger leaves the cutscene unrun.
        Host.RunSeconds(0.5f);
        Assert.NotNull(GameObject.Find("Door"));
        Host.Press(KeyCode.RightArrow);
        // Holding right walks the hero into the trigger; the loop stops as soon as Door is gone,
        // or gives up after 120 frames.
        for (int i = 0; i < 120 && GameObject.Find("Door") != null; i++) Host.Frame();
        Assert.Null(GameObject.Find("Door"));
        Assert.False(cutscene.GetComponent<Collider>().enabled);
    }
}
