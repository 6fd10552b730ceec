/*
 * Runs a scripted sequence of scene actions as a Unity coroutine. The actions come either line by
 * line from a text asset or from a list of prebuilt command records. A trigger collision with the
 * configured object, or a direct Run() call, picks one of two runners according to useCommandList;
 * both runners mark isPlaying while they step through and clear it when their loop ends. Each text
 * line is split on single spaces: its first token selects the action, and the remaining tokens are
 * parsed into object names, numbers and colours that go to global game systems or to components
 * found by object name. Convert parses the same text once into commandList and resolves most
 * object names to references at that moment, so the list runner later plays without string
 * parsing. Wait actions are the only steps that pause the coroutine; every other action fires, and
 * the next one runs in the same frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays a cutscene either from the text script in cutsceneData or from the prepared commandList.
/// The choice is made by useCommandList when the cutscene starts. Each Run() launches its own
/// coroutine, so a second Run() while one is running makes both step through at the same time;
/// the trigger starts none while one is playing.
/// </summary>
public class CutsceneTrigger : MonoBehaviour
{
    /// <summary>
    /// Script read by RunCutscene and Convert, one action per line. Its name also appears in the
    /// per-step log of both runners, so the list runner reads it too.
    /// </summary>
    public TextAsset cutsceneData;
    /// <summary>
    /// Only a collider on exactly this GameObject starts the cutscene from OnTriggerEnter. A
    /// collider on a child of the triggerer reports the child's GameObject, which does not match.
    /// </summary>
    public GameObject triggerer;
    /// <summary>
    /// When false, the first run disables this object's Collider, so no further trigger events
    /// arrive. Run() does not depend on the collider and can still replay the cutscene.
    /// </summary>
    public bool repeatable;
    /// <summary>
    /// Set true when either runner starts. Set false when a runner's loop completes or when the
    /// object is enabled again. Only OnTriggerEnter reads it.
    /// </summary>
    private bool isPlaying;

    /// <summary>
    /// Read at the moment a cutscene starts to choose the list runner or the text runner. Convert
    /// sets it to true.
    /// </summary>
    public bool useCommandList;
    /// <summary>
    /// Played in order by RunCutsceneV2. Convert clears it and rebuilds it from cutsceneData, one
    /// entry per action line.
    /// </summary>
    public List<CutsceneCommand> commandList;

    /// <summary>
    /// Cached by OnEnable and used by the achievement and tip actions in both runners.
    /// FindObjectOfType returns null when no such component exists, and the field then stays null.
    /// </summary>
    private SteamStatsAndAchievements m_StatsAndAchievements;

    private void OnEnable()
    {
        // Runs on every enable, so the reference is looked up again each time this component is
        // re-enabled. FindObjectOfType ignores inactive objects by default.
        m_StatsAndAchievements = FindObjectOfType<SteamStatsAndAchievements>();
        // Deactivating the object stopped any running cutscene.
        isPlaying = false;
    }

    /// <summary>
    /// Starts the same runner that Run() would choose, but only for the configured triggerer and
    /// only while isPlaying is false.
    /// </summary>
    void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject == triggerer && !isPlaying)
        {
            if (useCommandList)
                StartCoroutine(RunCutsceneV2());
            else
                StartCoroutine(RunCutscene());
        }
    }

    /// <summary>
    /// Skips both the triggerer check and the isPlaying check, so it works even after a
    /// non-repeatable trigger has switched its collider off.
    /// </summary>
    public void Run()
    {
        if (useCommandList)
            StartCoroutine(RunCutsceneV2());
        else
            StartCoroutine(RunCutscene());
    }

    /// <summary>
    /// Text runner: walks cutsceneData line by line and dispatches on the first token. Every
    /// recognised action branch ends in continue, so execution reaches the final "Action does not
    /// exist" log only when no action name matched.
    /// </summary>
    IEnumerator RunCutscene()
    {
        // Set before the first action runs, so a trigger entry in the same frame already sees the
        // cutscene as playing.
        isPlaying = true;
        // The collider is disabled at the start rather than at the end. A non-repeatable cutscene
        // therefore cannot be retriggered while it plays, nor after it stops early.
        if (!repeatable)
            GetComponent<Collider>().enabled = false;

        // CRLF line endings are read as '\n', so no line keeps a trailing '\r'.
        string[] lines = cutsceneData.text.Replace("\r\n", "\n").Split('\n');

        // Lines run in file order. After any action other than a wait, the loop moves to the next
        // line within the same frame.
        foreach (string l in lines)
        {
            // Logged for every line, including blank lines and comment lines, because the skip
            // check comes after it.
            Debug.Log("Cutscene " + cutsceneData.name + "\n" + " Action " + l);
            // Empty lines and lines starting with "//" are skipped. A line with only a space is
            // not empty and still goes to parsing.
            if (l.Length > 0 && !l.StartsWith("//"))
            {               
                // The action name is the text before the first space, or the whole line if it has
                // none. "ACTION_WAIT 2" gives "ACTION_WAIT".
                string actionType = l.Split(' ')[0];               
                // Handled outside the try below because C# does not allow yield return inside a
                // try block that has a catch clause. Everything after the first space is parsed as
                // one number: "ACTION_WAIT 2.5" waits 2.5 seconds, while "ACTION_WAIT 1 2" hands
                // "1 2" to float.Parse, which rejects it.
                if (actionType == "ACTION_WAIT")
                {
                    // This parse sits outside every catch block in the method. When the line has
                    // no space, IndexOf returns -1, so the substring starts at index 0 and the
                    // whole line, action name included, is passed to float.Parse.
                    float seconds = float.Parse(l.Substring(l.IndexOf(' ') + 1));
                    // WaitForSeconds counts scaled game time, so the pause stretches or halts
                    // along with Time.timeScale.
                    yield return new WaitForSeconds(seconds);
                }
                else
                {
                    // Each action branch catches its own FormatException. The outer handlers at
                    // the end take only the four Unity exception types listed there; they log the
                    // line, and the loop carries on with the next line.
                    try
                    {
                        // Format is "ACTION_FADE_OUT <White|Black> <float>". For example,
                        // "ACTION_FADE_OUT White 1.5" splits into three tokens and calls
                        // FadeOut(1.5, white).
                        if (actionType == "ACTION_FADE_OUT")
                        {
                            string[] parameters = l.Split(' ');
                            Color color;

                            // Colour names must match exactly, including case. "white" goes to the
                            // else branch, and so does a line with a double space: Split(' ')
                            // keeps empty entries, so "ACTION_FADE_OUT  White 1" puts an empty
                            // string at index 1.
                            if (parameters[1] == "White")
                                color = Color.white;
                            else if (parameters[1] == "Black")
                                color = Color.black;
                            else
                            {
                                // An unrecognised colour still fades the screen, in black, after
                                // logging the error.
                                color = Color.black;
                                Debug.LogError("Color in action " + l + " is incorrect or needs to be implemented.");
                            }
                            try
                            {
                                // float.Parse uses the current culture, so which decimal separator
                                // it accepts depends on the machine's locale settings.
                                float timer = float.Parse(parameters[2]);
                                GameMaster.screenFade.FadeOut(timer, color);
                            }
                            catch (System.FormatException)
                            {
                                Debug.LogError("Expected a float value.");
                                continue;
                            }
                            // Without this continue, the loop would test the remaining action
                            // names and finally log "Action does not exist" for a line that has
                            // already run.
                            continue;
                        }
                        // Format is "ACTION_WORLD_TEXT <object> <text> <f> <f> <f>". Tokens are
                        // split on single spaces, so the text must be one word with no spaces.
                        if (actionType == "ACTION_WORLD_TEXT")
                        {
                            string[] parameters = l.Split(' ');
                            try
                            {
                                // The three numbers are parsed before the object is looked up, so
                                // a bad number is reported even when the object is also absent.
                                float p2 = float.Parse(parameters[3]);
                                float p3 = float.Parse(parameters[4]);
                                float p4 = float.Parse(parameters[5]);
                                // GameObject.Find matches by name among active objects only. When
                                // several share the name, one of them is returned.
                                GameObject text = GameObject.Find(parameters[1]);
                                if (text == null)
                                {
                                    Debug.LogError("Object in action " + l + " does not exist or is disabled.");
                                    continue;
                                }
                                else
                                {
                                    text.GetComponent<WorldTextMesh>().DisplayText(parameters[2], p2, p3, p4);
                                    continue;
                                }
                            }
                            catch (System.FormatException)
                            {
                                Debug.LogError("Expected a float value.");
                                continue;
                            }
                        }
                        // Same token layout and colour rules as ACTION_FADE_OUT, but calls FadeIn.
                        if (actionType == "ACTION_FADE_IN")
                        {
                            string[] parameters = l.Split(' ');
                            Color color;

                            if (parameters[1] == "White")
                                color = Color.white;
                            else if (parameters[1] == "Black")
                                color = Color.black;
                            else
                            {
                                color = Color.black;
                                Debug.LogError("Color in action " + l + " is incorrect or needs to be implemented.");
                            }
                            try
                            {
                                float timer = float.Parse(parameters[2]);
                                GameMaster.screenFade.FadeIn(timer, color);
                            }
                            catch (System.FormatException)
                            {
                                Debug.LogError("Expected a float value.");
                                continue;
                            }
                            continue;
                        }
                        // Format is "ACTION_TEXT <text> <f> <f> <f>". For example, "ACTION_TEXT
                        // Hello 0.5 3 0.5" calls DisplayText("Hello", 0.5, 3, 0.5); the text is a
                        // single token and cannot contain spaces.
                        if (actionType == "ACTION_TEXT")
                        {
                            string[] parameters = l.Split(' ');
                            try
                            {
                                float p2 = float.Parse(parameters[2]);
                                float p3 = float.Parse(parameters[3]);
                                float p4 = float.Parse(parameters[4]);
                                GameMaster.textDisplay.DisplayText(parameters[1], p2, p3, p4);
                            }
                            catch (System.FormatException)
                            {
                                Debug.LogError("Expected a float value.");
                                continue;
                            }
                            continue;
                        }
                        // Both bar actions read one float from the second token.
                        // "ACTION_TEXT_BAR_DISPLAY 0.5" passes 0.5 to DisplayBlackBar, and
                        // ACTION_TEXT_BAR_HIDE below does the same with HideBlackBar.
                        if (actionType == "ACTION_TEXT_BAR_DISPLAY")
                        {
                            string[] parameters = l.Split(' ');
                            try
                            {
                                float p1 = float.Parse(parameters[1]);
                                GameMaster.textDisplay.DisplayBlackBar(p1);
                            }
                            catch (System.FormatException)
                            {
                                Debug.LogError("Expected a float value.");
                                continue;
                            }
                            continue;
                        }
                        if (actionType == "ACTION_TEXT_BAR_HIDE")
                        {
                            string[] parameters = l.Split(' ');
                            try
                            {
                                float p1 = float.Parse(parameters[1]);
                                GameMaster.textDisplay.HideBlackBar(p1);
                            }
                            catch (System.FormatException)
                            {
                                Debug.LogError("Expected a float value.");
                                continue;
                            }
                            continue;
                        }
                        if (actionType == "ACTION_CAMERA_SETPOS")
                        {
                            // Format is "ACTION_CAMERA_SETPOS <object>". The camera jumps to that
                            // object's world position.
                            string p1s = l.Split(' ')[1];
                            GameObject result = GameObject.Find(p1s);
                            if (result == null)
                            {
                                Debug.LogError("Object in action " + l + " does not exist or is disabled.");
                                continue;
                            }
                            try
                            {
                                GameMaster.mainCamera.GetComponent<CameraControl>().SetCameraPos(result.transform.position);
                            }
                            catch (System.FormatException)
                            {
                                Debug.LogError("Expected a float value.");
                                continue;
                            }
                            continue;
                        }
                        // Format is "ACTION_CAMERA_FOCUS <object> <f> <f>". The object is looked
                        // up before the floats are parsed. Only its world position at this moment
                        // is passed, as a Vector3 value.
                        if (actionType == "ACTION_CAMERA_FOCUS")
                        {
                            string[] parameters = l.Split(' ');
                            string p0s = parameters[1];
                            GameObject result = GameObject.Find(p0s);
                            if (result == null)
                            {
                                Debug.LogError("Object in action " + l + " does not exist or is disabled.");
                                continue;
                            }
                            try
                            {
                                float p1 = float.Parse(parameters[2]);
                                float p2 = float.Parse(parameters[3]);                        
                                GameMaster.mainCamera.GetComponent<CameraControl>().FocusCamera(p1, p2, result.transform.position);
                            }
                            catch (System.FormatException)
                            {
                                Debug.LogError("Expected a float value.");
                                continue;
                            }
                            continue;
                        }
                        // Format is "ACTION_CAMERA_SHAKE <f> <f>". For example,
                        // "ACTION_CAMERA_SHAKE 0.3 1" passes 0.3 and 1 to ShakeCamera in that
                        // order.
                        if (actionType == "ACTION_CAMERA_SHAKE")
                        {
                            string[] parameters = l.Split(' ');
                            try
                            {
                                float p1 = float.Parse(parameters[1]);
                                float p2 = float.Parse(parameters[2]);
                                GameMaster.mainCamera.GetComponent<CameraControl>().ShakeCamera(p1, p2);
                            }
                            catch (System.FormatException)
                            {
                                Debug.LogError("Expected a float value.");
                                continue;
                            }                      
                            continue;
                        }
                        // Object actions take one name token. An object that is already inactive
                        // cannot be found by GameObject.Find, so for it the action only writes the
                        // error log.
                        if (actionType == "ACTION_OBJECT_ACTIVATE")
                        {
                            string p0s = l.Split(' ')[1];
                            GameObject result = GameObject.Find(p0s);
                            if (result == null)
                            {
                                Debug.LogError("Object in action " + l + " does not exist or is disabled.");
                                continue;
                            }
                            else
                            {
                                result.GetComponent<Activable>().Activate();
                                continue;
                            }
                        }
                        // SetActive(false) also hides the object from later GameObject.Find calls.
                        // A later line in the same script therefore cannot reach it by name again,
                        // and ACTION_OBJECT_ENABLE relies on a parent for that reason.
                        if (actionType == "ACTION_OBJECT_DISABLE")
                        {
                            string p0s = l.Split(' ')[1];
                            GameObject result = GameObject.Find(p0s);
                            if (result == null)
                            {
                                Debug.LogError("Object in action " + l + " does not exist or is disabled.");
                                continue;
                            }
                            else
                            {
                                result.SetActive(false);
                                continue;
                            }
                        }
                        // Activates the first child of the named object, not the object itself.
                        // Find cannot see inactive objects, so the script names an active parent
                        // whose child at index 0 is the one to show.
                        if (actionType == "ACTION_OBJECT_ENABLE")
                        {
                            string p0s = l.Split(' ')[1];
                            GameObject result = GameObject.Find(p0s);
                            if (result == null)
                            {
                                Debug.LogError("Object in action " + l + " does not exist or is disabled. If disabled, parent an object and use it as parameter.");
                                continue;
                            }
                            else
                            {
                                // Child index 0 is the first child in the parent's hierarchy
                                // order. The parent must have at least one child.
                                result.transform.GetChild(0).gameObject.SetActive(true);
                                continue;
                            }
                        }
                        // Destroy takes effect at the end of the current frame. A following line
                        // that runs in the same frame can therefore still find the object by name.
                        if (actionType == "ACTION_OBJECT_DESTROY")
                        {
                            string p0s = l.Split(' ')[1];
                            GameObject result = GameObject.Find(p0s);
                            if (result == null)
                            {
                                Debug.LogError("Object in action " + l + " does not exist or is disabled.");
                                continue;
                            }
                            else
                            {
                                Destroy(result);
                                continue;
                            }
                        }
                        if (actionType == "ACTION_OBJECT_TOGGLE_COMPONENT")
                        {
                            string[] parameters = l.Split(' ');
                            string p0s = parameters[1];
                            GameObject result = GameObject.Find(p0s);
                            if (result == null)
                            {
                                Debug.LogError("Object in action " + l + " does not exist or is disabled.");
                                continue;

                            }

                            // The third and fourth tokens are rejoined with a single space. For
                            // example, "ACTION_OBJECT_TOGGLE_COMPONENT Door Box Collider" asks
                            // GetComponent(string) for the type name "Box Collider".
                            string p1s = parameters[2] + " " + parameters[3];
                            Component comp = result.GetComponent(p1s);
                            Debug.Log(comp);
                            if (comp == null)
                            {
                                Debug.LogError("Component in action " + l + " does not exist or cannot be disabled.");
                                continue;
                            }
                            else
                            {
                                continue;
                            }
                        }
                        // The second token goes to SetState exactly as written, including its
                        // letter case.
                        if (actionType == "ACTION_PLAYER_SET_STATE")
                        {
                            string[] parameters = l.Split(' ');
                            GameMaster.playerMovement.SetState(parameters[1]);
                            continue;
                        }
                        // Format is "ACTION_PLAYER_ANIMATE <name> <f>". The name is read before
                        // the float, so a bad number only produces the float error.
                        if (actionType == "ACTION_PLAYER_ANIMATE")
                        {
                            string[] parameters = l.Split(' ');
                            string p0s = parameters[1];
                            try
                            {
                                float p1 = float.Parse(parameters[2]);
                                GameMaster.player.GetComponent<PlayerAnimations>().Animate(p0s, p1);
                            }
                            catch (System.FormatException)
                            {
                                Debug.LogError("Expected a float value.");
                                continue;
                            }
                            continue;
                        }
                        // The second token is passed unchanged to ChangeExpression.
                        if (actionType == "ACTION_PLAYER_FACIAL_EXPRESSION")
                        {
                            string[] parameters = l.Split(' ');
                            GameMaster.playerFacialAnimations.ChangeExpression(parameters[1]);
                            continue;
                        }
                        // The item is found by object name and handed over as its InventoryObject
                        // component. The object must be active for Find to return it.
                        if (actionType == "ACTION_PLAYER_ADD_ITEM")
                        {
                            string p0s = l.Split(' ')[1];
                            GameObject result = GameObject.Find(p0s);
                            if (result == null)
                            {
                                Debug.LogError("Item in action " + l + " does not exist.");
                                continue;
                            }
                            else
                            {
                                InventoryMaster.AddItem(result.GetComponent<InventoryObject>());
                                continue;
                            }
                        }
                        // Moves the player's transform straight to the target's position in one
                        // assignment.
                        if (actionType == "ACTION_PLAYER_WARP")
                        {
                            string p0s = l.Split(' ')[1];
                            GameObject result = GameObject.Find(p0s);
                            if (result == null)
                            {
                                Debug.LogError("Destination in action " + l + " does not exist.");
                                continue;
                            }
                            GameMaster.player.transform.position = result.transform.position;
                            continue;
                        }
                        // int.Parse rejects decimals, so "ACTION_PLAYER_GIVE_PAGE 3" works while
                        // "ACTION_PLAYER_GIVE_PAGE 3.0" logs the int error.
                        if (actionType == "ACTION_PLAYER_GIVE_PAGE")
                        {
                            string[] parameters = l.Split(' ');
                            try
                            {
                                GameMaster.GivePage(int.Parse(parameters[1]));
                                continue;
                            }
                            catch (System.FormatException)
                            {
                                Debug.LogError("Expected an int value.");
                                continue;
                            }
                        }
                        // Uses the reference cached in OnEnable. ACTION_UNLOCK_TIP below works the
                        // same way but calls UnlockTip.
                        if (actionType == "ACTION_UNLOCK_ACH")
                        {
                            string[] parameters = l.Split(' ');
                            try
                            {
                                int id = int.Parse(parameters[1]);
                                m_StatsAndAchievements.UnlockAch(id);
                                continue;
                            }
                            catch (System.FormatException)
                            {
                                Debug.LogError("Expected an int value.");
                                continue;
                            }
                        }
                        if (actionType == "ACTION_UNLOCK_TIP")
                        {
                            string[] parameters = l.Split(' ');
                            try
                            {
                                int id = int.Parse(parameters[1]);
                                m_StatsAndAchievements.UnlockTip(id);
                                continue;
                            }
                            catch (System.FormatException)
                            {
                                Debug.LogError("Expected an int value.");
                                continue;
                            }
                        }
                        // Format is "ACTION_PARTICLE_EMIT <object> <f> <f>". Unlike the camera
                        // actions, the lookup sits inside the try, and the floats are parsed only
                        // after the object is found.
                        if (actionType == "ACTION_PARTICLE_EMIT")
                        {
                            string[] parameters = l.Split(' ');
                            string p0s = parameters[1];

                            try
                            {
                                GameObject result = GameObject.Find(p0s);
                                if (result == null)
                                {
                                    Debug.LogError("Object in action " + l + " does not exist or is disabled.");
                                    continue;
                                }
                                else
                                {
                                    float p1 = float.Parse(parameters[2]);
                                    float p2 = float.Parse(parameters[3]);
                                    result.GetComponent<ParticleActivation>().EmitForSeconds(p1, p2);
                                    continue;
                                }
                            }
                            catch (System.FormatException)
                            {
                                Debug.LogError("Expected a float value.");
                                continue;
                            }
                        }
                        // Stops new emission by setting the rate over time to zero. Particles
                        // already alive are neither paused nor cleared.
                        if (actionType == "ACTION_PARTICLE_EMITSTOP")
                        {
                            string p0s = l.Split(' ')[1];
                            GameObject result = GameObject.Find(p0s);
                            if (result == null)
                            {
                                Debug.LogError("Object in action " + l + " does not exist or is disabled.");
                                continue;
                            }
                            else
                            {
                                // EmissionModule is a struct, but its setters write through to the
                                // ParticleSystem, so changing this local copy takes effect.
                                ParticleSystem.EmissionModule emission = result.GetComponent<ParticleSystem>().emission;
                                // The integer 0 converts implicitly to a constant MinMaxCurve.
                                emission.rateOverTime = 0;
                                continue;
                            }
                        }
                        // The count is an int. For example, "ACTION_PARTICLE_BURST Sparks 20"
                        // calls Burst(20), while "20.5" logs the int error.
                        if (actionType == "ACTION_PARTICLE_BURST")
                        {
                            string[] parameters = l.Split(' ');
                            string p0s = parameters[1];

                            try
                            {
                                GameObject result = GameObject.Find(p0s);
                                if (result == null)
                                {
                                    Debug.LogError("Object in action " + l + " does not exist or is disabled.");
                                    continue;
                                }
                                else
                                {
                                    int p1 = int.Parse(parameters[2]);
                                    result.GetComponent<ParticleActivation>().Burst(p1);
                                    continue;
                                }
                            }
                            catch (System.FormatException)
                            {
                                Debug.LogError("Expected an int value.");
                                continue;
                            }
                        }
                        // Pause freezes live particles in place. ACTION_PARTICLE_UNPAUSE below
                        // calls Play, which resumes a paused system.
                        if (actionType == "ACTION_PARTICLE_PAUSE")
                        {
                            string p0s = l.Split(' ')[1];
                            GameObject result = GameObject.Find(p0s);
                            if (result == null)
                            {
                                Debug.LogError("Object in action " + l + " does not exist or is disabled.");
                                continue;
                            }
                            else
                            {
                                result.GetComponent<ParticleSystem>().Pause();
                                continue;
                            }
                        }
                        if (actionType == "ACTION_PARTICLE_UNPAUSE")
                        {
                            string p0s = l.Split(' ')[1];
                            GameObject result = GameObject.Find(p0s);
                            if (result == null)
                            {
                                Debug.LogError("Object in action " + l + " does not exist or is disabled.");
                                continue;
                            }
                            else
                            {
                                result.GetComponent<ParticleSystem>().Play();
                                continue;
                            }
                        }
                        // Plays the AudioSource found on the named object.
                        if (actionType == "ACTION_SOUND_PLAY")
                        {
                            string p0s = l.Split(' ')[1];
                            GameObject result = GameObject.Find(p0s);
                            if (result == null)
                            {
                                Debug.LogError("Object in action " + l + " does not exist or is disabled.");
                                continue;
                            }
                            else
                            {
                                result.GetComponent<AudioSource>().Play();
                                continue;
                            }
                        }
                        // Format is "ACTION_MUSIC_RESET <object>". It calls ResetEventTimer on
                        // that object's MusicBehaviour.
                        if (actionType == "ACTION_MUSIC_RESET")
                        {
                            string p0s = l.Split(' ')[1];
                            GameObject result = GameObject.Find(p0s);
                            if (result == null)
                            {
                                Debug.LogError("Object in action " + l + " does not exist or is disabled.");
                                continue;
                            }
                            else
                            {
                                result.GetComponent<MusicBehaviour>().ResetEventTimer();
                                continue;
                            }
                        }
                        // Format is "ACTION_MUSIC_FADETO <object> <f> <f>". The object is looked
                        // up before the floats, and a parse error falls through to the shared
                        // continue after the catch.
                        if (actionType == "ACTION_MUSIC_FADETO")
                        {                          
                            string[] parameters = l.Split(' ');
                            string p0s = parameters[1];
                            GameObject result = GameObject.Find(p0s);
                            if (result == null)
                            {
                                Debug.LogError("Object in action " + l + " does not exist or is disabled.");
                                continue;
                            }
                            else
                            {
                                try
                                {
                                    float p1 = float.Parse(parameters[2]);
                                    float p2 = float.Parse(parameters[3]);
                                    result.GetComponent<AudioVolumeControl>().FadeTo(p1, p2);
                                }
                                catch (System.FormatException)
                                {
                                    Debug.LogError("Expected a float value.");
                                }
                                continue;
                            }
                        }
                        if (actionType == "ACTION_LOAD_LEVEL")
                        {
                            // Format is "ACTION_LOAD_LEVEL <level> <White|Black> <f> <f> [bool]".
                            // For example, "ACTION_LOAD_LEVEL L2 Black 1 2 true" gives fadeSound
                            // true.
                            string[] parameters = l.Split(' ');
                            try
                            {
                                float p2 = float.Parse(parameters[3]);
                                float p3 = float.Parse(parameters[4]);
                                Color color;

                                if (parameters[2] == "White")
                                    color = Color.white;
                                else if (parameters[2] == "Black")
                                    color = Color.black;
                                else
                                {
                                    color = Color.black;
                                    Debug.LogError("Color in action " + l + " is incorrect or needs to be implemented.");
                                }

                                bool fadeSound = false;
                                // The fifth value is optional; with only five tokens, fadeSound
                                // stays false. bool.Parse accepts "true" or "false" in any letter
                                // case and otherwise throws FormatException, which this catch
                                // reports with the float message.
                                if (parameters.Length > 5)
                                {
                                    fadeSound = bool.Parse(parameters[5]);
                                }

                                GameMaster.LoadLevel(parameters[1], color, p2, p3, fadeSound);
                                continue;

                            }
                            catch (System.FormatException)
                            {
                                Debug.LogError("Expected a float value.");
                                continue;
                            }
                        }
                        // Format is "ACTION_LOAD_LEVEL_ASYNC <level> <f>". The level name is
                        // passed as the raw token.
                        if (actionType == "ACTION_LOAD_LEVEL_ASYNC")
                        {
                            string[] parameters = l.Split(' ');
                            try
                            {
                                float p2 = float.Parse(parameters[2]);
                                GameMaster.LoadLevelAsync(parameters[1], p2);
                                continue;
                                
                            }
                            catch (System.FormatException)
                            {
                                Debug.LogError("Expected a float value.");
                                continue;
                            }
                        }
                        if (actionType == "ACTION_VIBRATE")
                        {
                            // Format is "ACTION_VIBRATE <f> <f>".
                            string[] parameters = l.Split(' ');
                            try
                            {
                                float p1 = float.Parse(parameters[1]);
                                float p2 = float.Parse(parameters[2]);
                                InputMaster.CtrlVibrate(p1, p2);
                                continue;

                            }
                            catch (System.FormatException)
                            {
                                Debug.LogError("Expected a float value.");
                                continue;
                            }
                        }
                        // Reached only when no branch above matched, since every branch ends in
                        // continue. A line holding only a space gives an empty action name and
                        // also lands here.
                        Debug.LogError("Action does not exist.");
                    }
                    catch (UnityEngine.UnityException exception)
                    {
                        // Each of the four Unity exception types gets the same log, naming the
                        // failing line. The loop then goes on with the next line.
                        Debug.LogError("Error on action " + l + "\n" + exception.Message);
                    }
                    catch (UnityEngine.MissingReferenceException exception)
                    {
                        Debug.LogError("Error on action " + l + "\n" + exception.Message);
                    }
                    catch (UnityEngine.UnassignedReferenceException exception)
                    {
                        Debug.LogError("Error on action " + l + "\n" + exception.Message);
                    }
                    catch (UnityEngine.MissingComponentException exception)
                    {
                        Debug.LogError("Error on action " + l + "\n" + exception.Message);
                    }
                    
                }
            }
        }
        // Reached only when the loop completes. An exception not caught above ends the coroutine
        // before this line.
        isPlaying = false;
    }

    /// <summary>
    /// List runner: plays commandList in order using values Convert has already parsed, so no
    /// string parsing happens here. PlayerAddItem is the only command that still looks an object up
    /// by name. A command whose type matches no branch is passed over without a log.
    /// </summary>
    IEnumerator RunCutsceneV2()
    {
        // Same start-up as RunCutscene: mark the cutscene as playing, and switch off the collider
        // of a non-repeatable trigger.
        isPlaying = true;
        if (!repeatable)
            GetComponent<Collider>().enabled = false;

        // A List enumerator throws if the list changes between steps. Calling Convert, which
        // clears the list, while this coroutine is waiting would therefore end it at its next
        // step.
        foreach (CutsceneCommand cc in commandList)
        {
            // The log still reads cutsceneData.name, so the text asset must be assigned even when
            // only the list is played.
            Debug.Log("Cutscene " + cutsceneData.name + "\n" + " Action " + cc.commandType);
            
            if (cc.commandType == CutsceneCommandType.Wait)
            {

                // The only step that yields. floatValue1 holds the number Convert read after
                // ACTION_WAIT.
                yield return new WaitForSeconds(cc.floatValue1);
            }
            else if (cc.commandType == CutsceneCommandType.FadeOut)
            {
                // FadeOut and FadeIn read the duration from floatValue1 and the colour from
                // colorValue. Convert filled these from the White or Black token and the number
                // after it.
                GameMaster.screenFade.FadeOut(cc.floatValue1, cc.colorValue);
            }
            else if (cc.commandType == CutsceneCommandType.FadeIn)
            {
                GameMaster.screenFade.FadeIn(cc.floatValue1, cc.colorValue);
            }
            else if (cc.commandType == CutsceneCommandType.Text)
            {
                // stringValue1 is the single-word text, and floatValue1 to floatValue3 are the
                // three numbers in script order.
                GameMaster.textDisplay.DisplayText(cc.stringValue1, cc.floatValue1, cc.floatValue2, cc.floatValue3);
            }
            else if (cc.commandType == CutsceneCommandType.TextBarDisplay)
            {
                GameMaster.textDisplay.DisplayBlackBar(cc.floatValue1);
            }
            else if (cc.commandType == CutsceneCommandType.TextBarHide)
            {
                GameMaster.textDisplay.HideBlackBar(cc.floatValue1);
            }
            else if (cc.commandType == CutsceneCommandType.TextWorld)
            {
                // gameObjectValue1 is the text object Convert resolved by name, and stringValue1
                // is the text itself.
                cc.gameObjectValue1.GetComponent<WorldTextMesh>().DisplayText(cc.stringValue1, cc.floatValue1, cc.floatValue2, cc.floatValue3);
            }
            else if (cc.commandType == CutsceneCommandType.CameraFocus)
            {
                // The stored object's position is read when the command runs, so it reflects where
                // the object is now rather than where it was at conversion.
                GameMaster.mainCamera.GetComponent<CameraControl>().FocusCamera(cc.floatValue1, cc.floatValue2, cc.gameObjectValue1.transform.position);
            }
            else if (cc.commandType == CutsceneCommandType.CameraShake)
            {
                GameMaster.mainCamera.GetComponent<CameraControl>().ShakeCamera(cc.floatValue1, cc.floatValue2);
            }
            else if (cc.commandType == CutsceneCommandType.ObjectActivate)
            {
                cc.gameObjectValue1.GetComponent<Activable>().Activate();
            }
            else if (cc.commandType == CutsceneCommandType.ObjectDisable)
            {
                cc.gameObjectValue1.SetActive(false);
            }
            else if (cc.commandType == CutsceneCommandType.ObjectEnable)
            {
                // Activates gameObjectValue1 directly. For converted entries this is already the
                // first child of the named parent, so the text runner's parent-child rule is kept.
                // Because a reference is held, this works on an object that is currently inactive.
                cc.gameObjectValue1.SetActive(true);
            }
            else if (cc.commandType == CutsceneCommandType.ObjectDestroy)
            {
                // As in the text runner, destruction happens at the end of the frame, so commands
                // later in the same frame still see the object.
                Destroy(cc.gameObjectValue1);
            }
            else if (cc.commandType == CutsceneCommandType.ObjectToggleComponent)
            {
              
            }
            else if (cc.commandType == CutsceneCommandType.PlayerSetState)
            {
                // The three player commands pass stringValue1 unchanged. PlayerAnimate also passes
                // floatValue1.
                GameMaster.playerMovement.SetState(cc.stringValue1);
            }
            else if (cc.commandType == CutsceneCommandType.PlayerAnimate)
            {
                GameMaster.player.GetComponent<PlayerAnimations>().Animate(cc.stringValue1, cc.floatValue1);
            }
            else if (cc.commandType == CutsceneCommandType.PlayerFacialExpression)
            {
                GameMaster.playerFacialAnimations.ChangeExpression(cc.stringValue1);
            }
            else if (cc.commandType == CutsceneCommandType.PlayerAddItem)
            {
                // The item is looked up by name now, at play time, so it must be active when this
                // command runs rather than when the list was converted.
                GameObject result = GameObject.Find(cc.stringValue1);
                if (result == null)
                {
                    Debug.LogError("Item in action " + cc.commandType + " does not exist.");
                }
                else
                {
                    InventoryMaster.AddItem(result.GetComponent<InventoryObject>());
                }
            }
            else if (cc.commandType == CutsceneCommandType.PlayerWarp)
            {
                // Moves the transform of the object holding playerMovement to the stored
                // destination's current position.
                GameMaster.playerMovement.transform.position = cc.gameObjectValue1.transform.position;
            }
            else if (cc.commandType == CutsceneCommandType.PlayerGivePage)
            {
                // intValue1 is the page number Convert parsed as an int.
                GameMaster.GivePage(cc.intValue1);
            }
            else if (cc.commandType == CutsceneCommandType.ParticleEmit)
            {
                // floatValue1 and floatValue2 are the two numbers from ACTION_PARTICLE_EMIT, in
                // script order.
                cc.gameObjectValue1.GetComponent<ParticleActivation>().EmitForSeconds(cc.floatValue1, cc.floatValue2);
            }
            else if (cc.commandType == CutsceneCommandType.ParticleBurst)
            {
                // intValue1 is the burst count parsed as an int.
                cc.gameObjectValue1.GetComponent<ParticleActivation>().Burst(cc.intValue1);
            }
            else if (cc.commandType == CutsceneCommandType.ParticlePause)
            {
                cc.gameObjectValue1.GetComponent<ParticleSystem>().Pause();
            }
            else if (cc.commandType == CutsceneCommandType.ParticleUnpause)
            {
                cc.gameObjectValue1.GetComponent<ParticleSystem>().Play();
            }
            else if (cc.commandType == CutsceneCommandType.SoundPlay)
            {
                cc.gameObjectValue1.GetComponent<AudioSource>().Play();
            }
            else if (cc.commandType == CutsceneCommandType.MusicReset)
            {
                cc.gameObjectValue1.GetComponent<MusicBehaviour>().ResetEventTimer();
            }
            else if (cc.commandType == CutsceneCommandType.MusicFadeTo)
            {
                cc.gameObjectValue1.GetComponent<AudioVolumeControl>().FadeTo(cc.floatValue1, cc.floatValue2);
            }
            else if (cc.commandType == CutsceneCommandType.LoadLevel)
            {
                // Fields map as: level name in stringValue1, colour in colorValue, the two floats
                // in floatValue1 and floatValue2, and the optional flag in boolValue1. For
                // example, "ACTION_LOAD_LEVEL Menu White 0.5 1" converts to "Menu", white, 0.5, 1
                // and false.
                GameMaster.LoadLevel(cc.stringValue1, cc.colorValue, cc.floatValue1, cc.floatValue2, cc.boolValue1);
            }
            else if (cc.commandType == CutsceneCommandType.LoadLevelAsync)
            {
                // stringValue1 is the level token, and floatValue1 is the number after it.
                GameMaster.LoadLevelAsync(cc.stringValue1, cc.floatValue1);
            }
            else if (cc.commandType == CutsceneCommandType.CameraSetPos)
            {
                GameMaster.mainCamera.GetComponent<CameraControl>().SetCameraPos(cc.gameObjectValue1.transform.position);
            }
            else if (cc.commandType == CutsceneCommandType.UnlockAch)
            {
                // Relies on the reference cached in OnEnable, like the text runner. UnlockTip
                // below works the same way.
                m_StatsAndAchievements.UnlockAch(cc.intValue1);
            }
            else if (cc.commandType == CutsceneCommandType.UnlockTip)
            {
                m_StatsAndAchievements.UnlockTip(cc.intValue1);
            }
            else if (cc.commandType == CutsceneCommandType.ParticleEmitStop)
            {
                // Same write-through through the EmissionModule struct as in the text runner.
                ParticleSystem.EmissionModule emission = cc.gameObjectValue1.GetComponent<ParticleSystem>().emission;
                emission.rateOverTime = 0;
            }
            else if (cc.commandType == CutsceneCommandType.Vibrate)
            {
                InputMaster.CtrlVibrate(cc.floatValue1, cc.floatValue2);
            }
        }
        // Reached only when every command has been stepped through without an uncaught exception.
        isPlaying = false;
    }


    /// <summary>
    /// Parses cutsceneData into commandList using the same token rules as RunCutscene, and switches
    /// this trigger to list playback. Object names are resolved with GameObject.Find at this
    /// moment, so the named objects must be active in the loaded scene when Convert runs. Objects
    /// it cannot find are logged and left unset in their command.
    /// </summary>
    public void Convert()
    {
        // Set before parsing starts, so list playback is selected even if an uncaught exception
        // stops parsing and leaves the list partly filled.
        useCommandList = true;
        // Clearing first means a second Convert replaces the list instead of appending to it.
        commandList.Clear();
        string[] lines = cutsceneData.text.Replace("\r\n", "\n").Split('\n');
        
        foreach(string l in lines)
        {
            
            // Logged for every line, including blank and comment lines.
            Debug.Log("Converting cutscene " + gameObject.name + "\n" + l);
            if(l.Length > 0 && !l.StartsWith("//"))
            {
                // The same parsing rule as the text runner applies.
                string actionType = l.Split(' ')[0];
                // A fresh command for each line. Fields that its branch does not set keep
                // CutsceneCommand's defaults.
                CutsceneCommand cc = new CutsceneCommand();
                if(actionType == "ACTION_WAIT")
                {
                    // Parsed outside the try, as in the text runner, so a bad wait value is not
                    // caught by this method's handlers either.
                    float seconds = float.Parse(l.Substring(l.IndexOf(' ') + 1));
                    cc.commandType = CutsceneCommandType.Wait;
                    cc.floatValue1 = seconds;
                }
                else
                {
                    // Here the branches are chained with else-if and have no continue. Each
                    // branch, whether it succeeded or logged an error, reaches commandList.Add
                    // after the handlers.
                    try
                    {
                        if (actionType == "ACTION_FADE_OUT")
                        {
                            string[] parameters = l.Split(' ');
                            Color color;

                            if (parameters[1] == "White")
                                color = Color.white;
                            else if (parameters[1] == "Black")
                                color = Color.black;
                            else
                            {
                                color = Color.black;
                                Debug.LogError("Color in action " + l + " is incorrect or needs to be implemented.");
                            }
                            try
                            {
                                // commandType is set only after the float parses. On a bad number
                                // the entry keeps its default type and values but is still added.
                                float timer = float.Parse(parameters[2]);
                                cc.commandType = CutsceneCommandType.FadeOut;
                                cc.floatValue1 = timer;
                                cc.colorValue = color;
                            }
                            catch (System.FormatException)
                            {
                                Debug.LogError("Expected a float value.");
                            }                           
                        }
                        else if (actionType == "ACTION_FADE_IN")
                        {
                            string[] parameters = l.Split(' ');
                            Color color;

                            if (parameters[1] == "White")
                                color = Color.white;
                            else if (parameters[1] == "Black")
                                color = Color.black;
                            else
                            {
                                color = Color.black;
                                Debug.LogError("Color in action " + l + " is incorrect or needs to be implemented.");
                            }
                            try
                            {
                                float timer = float.Parse(parameters[2]);
                                cc.commandType = CutsceneCommandType.FadeIn;
                                cc.floatValue1 = timer;
                                cc.colorValue = color;
                            }
                            catch (System.FormatException)
                            {
                                Debug.LogError("Expected a float value.");
                            }                            
                        }
                        else if (actionType == "ACTION_TEXT")
                        {
                            string[] parameters = l.Split(' ');
                            try
                            {
                                // Same token positions as the text runner: the text is token 1 and
                                // the floats are tokens 2 to 4.
                                float f1 = float.Parse(parameters[2]);
                                float f2 = float.Parse(parameters[3]);
                                float f3 = float.Parse(parameters[4]);
                                cc.commandType = CutsceneCommandType.Text;
                                cc.floatValue1 = f1;
                                cc.floatValue2 = f2;
                                cc.floatValue3 = f3;
                                cc.stringValue1 = parameters[1];
                            }
                            catch (System.FormatException)
                            {
                                Debug.LogError("Expected a float value.");
                            }
                        }
                        else if (actionType == "ACTION_TEXT_BAR_DISPLAY")
                        {
                            string[] parameters = l.Split(' ');
                            try
                            {
                                float timer = float.Parse(parameters[1]);
                                cc.commandType = CutsceneCommandType.TextBarDisplay;
                                cc.floatValue1 = timer;
                            }
                            catch (System.FormatException)
                            {
                                Debug.LogError("Expected a float value.");
                            }
                        }
                        else if (actionType == "ACTION_TEXT_BAR_HIDE")
                        {
                            string[] parameters = l.Split(' ');
                            try
                            {
                                float timer = float.Parse(parameters[1]);
                                cc.commandType = CutsceneCommandType.TextBarHide;
                                cc.floatValue1 = timer;
                            }
                            catch (System.FormatException)
                            {
                                Debug.LogError("Expected a float value.");
                            }
                        }
                        else if (actionType == "ACTION_WORLD_TEXT")
                        {
                            string[] parameters = l.Split(' ');
                            try
                            {
                                // The floats are tokens 3 to 5 and the text is token 2, matching
                                // RunCutscene. The type and numbers are stored before the lookup,
                                // so an absent object leaves only gameObjectValue1 unset.
                                float f1 = float.Parse(parameters[3]);
                                float f2 = float.Parse(parameters[4]);
                                float f3 = float.Parse(parameters[5]);
                                cc.commandType = CutsceneCommandType.TextWorld;
                                cc.floatValue1 = f1;
                                cc.floatValue2 = f2;
                                cc.floatValue3 = f3;
                                cc.stringValue1 = parameters[2];
                                // The target object is stored now; stringValue1 keeps the text.
                                GameObject result = GameObject.Find(parameters[1]);
                                if (result == null)
                                {
                                    Debug.LogError("Object in action " + l + " does not exist or is disabled.");
                                }
                                else
                                {
                                    cc.gameObjectValue1 = result;
                                }
                            }
                            catch (System.FormatException)
                            {
                                Debug.LogError("Expected a float value.");
                            }
                        }
                        else if (actionType == "ACTION_CAMERA_FOCUS")
                        {
                            string[] parameters = l.Split(' ');
                            string p0s = parameters[1];
                            GameObject result = GameObject.Find(p0s);
                            try
                            {
                                // The floats are tokens 2 and 3. The looked-up object is stored as
                                // returned, once both floats parse.
                                float p2 = float.Parse(parameters[2]);
                                float p3 = float.Parse(parameters[3]);
                                cc.commandType = CutsceneCommandType.CameraFocus;
                                cc.floatValue1 = p2;
                                cc.floatValue2 = p3;
                                cc.gameObjectValue1 = result;
                            }
                            catch (System.FormatException)
                            {
                                Debug.LogError("Expected a float value.");
                            }
                        }
                        else if (actionType == "ACTION_CAMERA_SHAKE")
                        {
                            string[] parameters = l.Split(' ');
                            try
                            {
                                // Type and both floats are stored together only after both parse.
                                float p1 = float.Parse(parameters[1]);
                                float p2 = float.Parse(parameters[2]);
                                cc.commandType = CutsceneCommandType.CameraShake;
                                cc.floatValue1 = p1;
                                cc.floatValue2 = p2;

                            }
                            catch (System.FormatException)
                            {
                                Debug.LogError("Expected a float value.");
                            }
                        }
                        else if (actionType == "ACTION_OBJECT_ACTIVATE")
                        {
                            // Object commands set commandType before the lookup. An absent object
                            // still yields an entry of the right type, with gameObjectValue1
                            // unset.
                            cc.commandType = CutsceneCommandType.ObjectActivate;
                            string p0s = l.Split(' ')[1];
                            GameObject result = GameObject.Find(p0s);
                            if (result == null)
                            {
                                Debug.LogError("Object in action " + l + " does not exist or is disabled.");
                            }
                            else
                            {
                                cc.gameObjectValue1 = result;
                            }
                        }
                        else if (actionType == "ACTION_OBJECT_DISABLE")
                        {
                            cc.commandType = CutsceneCommandType.ObjectDisable;
                            string p0s = l.Split(' ')[1];
                            GameObject result = GameObject.Find(p0s);
                            if (result == null)
                            {
                                Debug.LogError("Object in action " + l + " does not exist or is disabled.");
                            }
                            else
                            {
                                cc.gameObjectValue1 = result;
                            }
                        }
                        else if (actionType == "ACTION_OBJECT_ENABLE")
                        {
                            cc.commandType = CutsceneCommandType.ObjectEnable;
                            string p0s = l.Split(' ')[1];
                            GameObject result = GameObject.Find(p0s);
                            if (result == null)
                            {
                                Debug.LogError("Object in action " + l + " does not exist or is disabled. If disabled, parent an object and use it as parameter.");
                            }
                            else
                            {
                                // Stores the first child of the named parent, the same object
                                // RunCutscene would activate. RunCutsceneV2 can then call
                                // SetActive(true) on it directly, even though it is inactive.
                                cc.gameObjectValue1 = result.transform.GetChild(0).gameObject;
                            } 
                        }
                        else if (actionType == "ACTION_OBJECT_DESTROY")
                        {
                            cc.commandType = CutsceneCommandType.ObjectDestroy;
                            string p0s = l.Split(' ')[1];
                            GameObject result = GameObject.Find(p0s);
                            if (result == null)
                            {
                                Debug.LogError("Object in action " + l + " does not exist or is disabled.");
                            }
                            else
                            {
                                cc.gameObjectValue1 = result;
                            }
                        }
                        else if (actionType == "ACTION_OBJECT_TOGGLE_COMPONENT")
                        {
                            
                        }
                        else if (actionType == "ACTION_PLAYER_SET_STATE")
                        {
                            cc.commandType = CutsceneCommandType.PlayerSetState;
                            string[] parameters = l.Split(' ');
                            // Only the raw state token is stored; it is passed to SetState at play
                            // time.
                            cc.stringValue1 = parameters[1];                          
                        }
                        else if (actionType == "ACTION_PLAYER_ANIMATE")
                        {
                            cc.commandType = CutsceneCommandType.PlayerAnimate;
                            string[] parameters = l.Split(' ');
                            string p0s = parameters[1];
                            cc.stringValue1 = p0s;
                            try
                            {
                                float p1 = float.Parse(parameters[2]);
                                // The name is stored before the float is parsed. A bad number
                                // leaves the name set and floatValue1 at its default.
                                cc.floatValue1 = p1;                                
                            }
                            catch (System.FormatException)
                            {
                                Debug.LogError("Expected a float value.");
                            }
                        }
                        else if (actionType == "ACTION_PLAYER_FACIAL_EXPRESSION")
                        {
                            cc.commandType = CutsceneCommandType.PlayerFacialExpression;
                            string[] parameters = l.Split(' ');
                            cc.stringValue1 = parameters[1];                            
                        }
                        else if (actionType == "ACTION_PLAYER_ADD_ITEM")
                        {
                            cc.commandType = CutsceneCommandType.PlayerAddItem;
                            string[] parameters = l.Split(' ');
                            // Only the name is stored. RunCutsceneV2 looks the item up when the
                            // command plays.
                            cc.stringValue1 = parameters[1];                           
                        }
                        else if (actionType == "ACTION_PLAYER_WARP")
                        {
                            cc.commandType = CutsceneCommandType.PlayerWarp;
                            string p0s = l.Split(' ')[1];
                            GameObject result = GameObject.Find(p0s);
                            if (result == null)
                            {
                                Debug.LogError("Destination in action " + l + " does not exist.");
                            }
                            else
                            {
                                cc.gameObjectValue1 = result;
                            }                           
                        }
                        else if (actionType == "ACTION_PLAYER_GIVE_PAGE")
                        {
                            cc.commandType = CutsceneCommandType.PlayerGivePage;
                            string[] parameters = l.Split(' ');
                            try
                            {
                                // int.Parse rejects decimals, so a page written as "3.0" logs the
                                // int error and leaves intValue1 at its default.
                                int pageNumber = int.Parse(parameters[1]);
                                cc.intValue1 = pageNumber;
                            }
                            catch (System.FormatException)
                            {
                                Debug.LogError("Expected an int value.");
                            }                           
                        }
                        else if (actionType == "ACTION_PARTICLE_EMIT")
                        {
                            cc.commandType = CutsceneCommandType.ParticleEmit;
                            string[] parameters = l.Split(' ');
                            string p0s = parameters[1];

                            try
                            {
                                GameObject result = GameObject.Find(p0s);
                                if (result == null)
                                {
                                    Debug.LogError("Object in action " + l + " does not exist or is disabled.");
                                }
                                else
                                {
                                    // Floats are parsed only after the object is found. An absent
                                    // object leaves both floats and the reference at their
                                    // defaults.
                                    float p1 = float.Parse(parameters[2]);
                                    float p2 = float.Parse(parameters[3]);
                                    cc.floatValue1 = p1;
                                    cc.floatValue2 = p2;
                                    cc.gameObjectValue1 = result;
                                }
                            }
                            catch (System.FormatException)
                            {
                                Debug.LogError("Expected a float value.");
                            }
                        }
                        else if (actionType == "ACTION_PARTICLE_BURST")
                        {
                            cc.commandType = CutsceneCommandType.ParticleBurst;
                            string[] parameters = l.Split(' ');
                            string p0s = parameters[1];

                            try
                            {
                                GameObject result = GameObject.Find(p0s);
                                if (result == null)
                                {
                                    Debug.LogError("Object in action " + l + " does not exist or is disabled.");
                                }
                                else
                                {
                                    // The count must be an int, as in the text runner. For
                                    // example, "ACTION_PARTICLE_BURST Sparks 20" stores 20 and the
                                    // Sparks object.
                                    int p1 = int.Parse(parameters[2]);
                                    cc.intValue1 = p1;
                                    cc.gameObjectValue1 = result;
                                }
                            }
                            catch (System.FormatException)
                            {
                                Debug.LogError("Expected an int value.");
                            }
                        }
                        else if (actionType == "ACTION_PARTICLE_PAUSE")
                        {
                            cc.commandType = CutsceneCommandType.ParticlePause;
                            string p0s = l.Split(' ')[1];
                            GameObject result = GameObject.Find(p0s);
                            if (result == null)
                            {
                                Debug.LogError("Object in action " + l + " does not exist or is disabled.");
                            }
                            else
                            {
                                cc.gameObjectValue1 = result;
                            }
                        }
                        else if (actionType == "ACTION_PARTICLE_UNPAUSE")
                        {
                            cc.commandType = CutsceneCommandType.ParticleUnpause;
                            string p0s = l.Split(' ')[1];
                            GameObject result = GameObject.Find(p0s);
                            if (result == null)
                            {
                                Debug.LogError("Object in action " + l + " does not exist or is disabled.");
                            }
                            else
                            {
                                cc.gameObjectValue1 = result;
                            }
                        }
                        else if (actionType == "ACTION_SOUND_PLAY")
                        {
                            cc.commandType = CutsceneCommandType.SoundPlay;
                            string p0s = l.Split(' ')[1];
                            GameObject result = GameObject.Find(p0s);
                            if (result == null)
                            {
                                Debug.LogError("Object in action " + l + " does not exist or is disabled.");
                            }
                            else
                            {
                                cc.gameObjectValue1 = result;
                            }
                        }
                        else if (actionType == "ACTION_MUSIC_RESET")
                        {
                            cc.commandType = CutsceneCommandType.MusicReset;
                            string p0s = l.Split(' ')[1];
                            GameObject result = GameObject.Find(p0s);
                            if (result == null)
                            {
                                Debug.LogError("Object in action " + l + " does not exist or is disabled.");
                            }
                            else
                            {
                                cc.gameObjectValue1 = result;
                            }
                        }
                        else if (actionType == "ACTION_MUSIC_FADETO")
                        {
                            cc.commandType = CutsceneCommandType.MusicFadeTo;
                            string[] parameters = l.Split(' ');
                            string p0s = parameters[1];
                            GameObject result = GameObject.Find(p0s);
                            if (result == null)
                            {
                                Debug.LogError("Object in action " + l + " does not exist or is disabled.");
                            }
                            else
                            {
                                // Floats and the reference are stored together only when both
                                // numbers parse.
                                try
                                {
                                    float p1 = float.Parse(parameters[2]);
                                    float p2 = float.Parse(parameters[3]);
                                    cc.floatValue1 = p1;
                                    cc.floatValue2 = p2;
                                    cc.gameObjectValue1 = result;
                                }
                                catch (System.FormatException)
                                {
                                    Debug.LogError("Expected a float value.");
                                }
                            }
                        }
                        else if (actionType == "ACTION_LOAD_LEVEL")
                        {
                            cc.commandType = CutsceneCommandType.LoadLevel;
                            string[] parameters = l.Split(' ');
                            try
                            {
                                // For example, "ACTION_LOAD_LEVEL Menu White 0.5 1" parses 0.5 and
                                // 1 here, resolves White, and leaves fadeSound false because there
                                // are only five tokens.
                                float p2 = float.Parse(parameters[3]);
                                float p3 = float.Parse(parameters[4]);
                                Color color;

                                if (parameters[2] == "White")
                                    color = Color.white;
                                else if (parameters[2] == "Black")
                                    color = Color.black;
                                else
                                {
                                    color = Color.black;
                                    Debug.LogError("Color in action " + l + " is incorrect or needs to be implemented.");
                                }

                                bool fadeSound = false;
                                if (parameters.Length > 5)
                                {
                                    // A bad optional flag throws before any of the fields below
                                    // are stored, so the entry keeps only its LoadLevel type. The
                                    // catch reports it with the float message.
                                    fadeSound = bool.Parse(parameters[5]);
                                }
                                cc.stringValue1 = parameters[1];
                                cc.floatValue1 = p2;
                                cc.floatValue2 = p3;
                                cc.colorValue = color;
                                cc.boolValue1 = fadeSound;

                            }
                            catch (System.FormatException)
                            {
                                Debug.LogError("Expected a float value.");
                            }
                        }
                        else if (actionType == "ACTION_LOAD_LEVEL_ASYNC")
                        {
                            cc.commandType = CutsceneCommandType.LoadLevelAsync;
                            string[] parameters = l.Split(' ');
                            try
                            {
                                // The level token is stored only after the float parses.
                                float p2 = float.Parse(parameters[2]);
                                cc.stringValue1 = parameters[1];
                                cc.floatValue1 = p2;
                            }
                            catch (System.FormatException)
                            {
                                Debug.LogError("Expected a float value.");
                            }
                        }
                        else if (actionType == "ACTION_CAMERA_SETPOS")
                        {
                            cc.commandType = CutsceneCommandType.CameraSetPos;
                            string p0s = l.Split(' ')[1];
                            GameObject result = GameObject.Find(p0s);
                            if (result == null)
                            {
                                Debug.LogError("Object in action " + l + " does not exist or is disabled.");
                            }
                            else
                            {
                                cc.gameObjectValue1 = result;
                            }
                        }
                        else if (actionType == "ACTION_UNLOCK_ACH")
                        {
                            cc.commandType = CutsceneCommandType.UnlockAch;
                            string[] parameters = l.Split(' ');
                            try
                            {
                                // The int is stored directly. A bad value logs the int error and
                                // leaves intValue1 at its default, and UnlockTip below behaves the
                                // same way.
                                cc.intValue1 = int.Parse(parameters[1]);
                            }
                            catch (System.FormatException)
                            {
                                Debug.LogError("Expected an int value.");
                            }
                        }
                        else if (actionType == "ACTION_UNLOCK_TIP")
                        {
                            cc.commandType = CutsceneCommandType.UnlockTip;
                            string[] parameters = l.Split(' ');
                            try
                            {
                                cc.intValue1 = int.Parse(parameters[1]);
                            }
                            catch (System.FormatException)
                            {
                                Debug.LogError("Expected an int value.");
                            }
                        }
                        else if (actionType == "ACTION_PARTICLE_EMITSTOP")
                        {
                            cc.commandType = CutsceneCommandType.ParticleEmitStop;
                            string p0s = l.Split(' ')[1];
                            GameObject result = GameObject.Find(p0s);
                            if (result == null)
                            {
                                Debug.LogError("Object in action " + l + " does not exist or is disabled.");
                            }
                            else
                            {
                                // Only the reference is stored. The emission rate is set to zero
                                // when the command plays.
                                cc.gameObjectValue1 = result;
                            }
                        }
                        else if (actionType == "ACTION_VIBRATE")
                        {
                            string[] parameters = l.Split(' ');
                            try
                            {
                                float p1 = float.Parse(parameters[1]);
                                float p2 = float.Parse(parameters[2]);
                                // As with the fade and text commands, commandType is set only
                                // after both floats parse.
                                cc.commandType = CutsceneCommandType.Vibrate;
                                cc.floatValue1 = p1;
                                cc.floatValue2 = p2;
                            }
                            catch (System.FormatException)
                            {
                                Debug.LogError("Expected a float value.");
                            }
                        }
                        else Debug.LogError("Action does not exist.");

                    }
                    catch (UnityEngine.UnityException exception)
                    {
                        Debug.LogError("Error on action " + l + "\n" + exception.Message);
                    }
                    catch (UnityEngine.MissingReferenceException exception)
                    {
                        Debug.LogError("Error on action " + l + "\n" + exception.Message);
                    }
                    catch (UnityEngine.UnassignedReferenceException exception)
                    {
                        Debug.LogError("Error on action " + l + "\n" + exception.Message);
                    }
                    catch (UnityEngine.MissingComponentException exception)
                    {
                        Debug.LogError("Error on action " + l + "\n" + exception.Message);
                    }
                    
                }
                // Runs after the handlers for each non-blank, non-comment line that got past them,
                // including lines that logged an error or matched no action. commandList therefore
                // keeps one entry per such line, in script order.
                commandList.Add(cc);
            }
        }
    }
}
