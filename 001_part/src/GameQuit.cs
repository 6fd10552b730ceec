/*
 * Runs the quit confirmation dialog, drawn by this object's renderer and three text meshes. While
 * InputMaster.targetInput is not QUIT, Escape opens the dialog with No selected. While it is QUIT,
 * Left or Right toggles between Yes and No, Activate or Return quits on Yes or closes on No, and
 * Escape closes. SetState is the single place that changes the selection: it sets open, redirects
 * targetInput, and starts fade coroutines that each stop once the state differs from the one they
 * started under. Awake registers the component as GameMaster.gameQuit, and ChangeLanguage fills
 * the three texts from GameMaster.textDisplay.
 */
using System.Collections;
using UnityEngine;

public class GameQuit : MonoBehaviour
{
    [Tooltip("The text mesh with the question.")]
    public GameObject question;
    [Tooltip("The question's string ID.")]
    public string questionTextID;
    [Tooltip("The text mesh saying \"Yes\".")]
    public GameObject yes;
    [Tooltip("The Yes's string ID.")]
    public string yesTextID;
    [Tooltip("The text mesh saying \"No\".")]
    public GameObject no;
    [Tooltip("The No's string ID.")]
    public string noTextID;
    [Tooltip("Sound that plays when a cursor button is pressed.")]
    public AudioClip[] cursorMove;
    [Tooltip("Sound that plays when the activation button is pressed.")]
    public AudioClip[] cursorAccept;

    private tk2dTextMesh textQuestion;
    private tk2dTextMesh textYes;
    private tk2dTextMesh textNo;

    /// <summary>
    /// True while the dialog is shown with either answer selected; false after SetState(NONE).
    /// </summary>
    public bool open;
    public enum GameQuitState { NONE, NO, YES };
    /// <summary>
    /// NONE means closed; YES and NO mean open with that answer highlighted.
    /// </summary>
    private GameQuitState gameQuitState;


    // Use this for initialization
    void Awake()
    {
        GameMaster.gameQuit = this;
        gameQuitState = GameQuitState.NONE;
        textQuestion = question.GetComponent<tk2dTextMesh>();
        textYes = yes.GetComponent<tk2dTextMesh>();
        textNo = no.GetComponent<tk2dTextMesh>();
        open = false;
    }

    // Use this for initialization
    void Start()
    {
        // Runs after Awake, where the text meshes were fetched. GameMaster.textDisplay must also
        // be set by this point.
        ChangeLanguage();
    }

    // Update is called once per frame
    void Update()
    {
        if (InputMaster.targetInput == InputMaster.TargetInput.QUIT)
        {
            // From NO or NONE a horizontal press selects YES, and from YES it selects NO, so
            // either direction toggles.
            if (InputMaster.DownKeyLeft || InputMaster.DownKeyRight)
            {
                if (gameQuitState == GameQuitState.YES)
                {
                    SetState(GameQuitState.NO);
                }
                else
                {
                    SetState(GameQuitState.YES);
                }
                if (cursorMove.Length != 0)
                {
                    AudioSource.PlayClipAtPoint(cursorMove[Random.Range(0, cursorMove.Length)], transform.position);
                }
            }
            // Any state other than NO quits, including YES, and the accept sound is started in
            // both cases. In the Unity editor, Application.Quit has no effect.
            if (InputMaster.DownKeyActivate || Input.GetKeyDown(KeyCode.Return))
            {
                if (gameQuitState == GameQuitState.NO)
                {
                    SetState(GameQuitState.NONE);
                }
                else
                {
                    Application.Quit();
                }
                if (cursorAccept.Length != 0)
                {
                    AudioSource.PlayClipAtPoint(cursorAccept[Random.Range(0, cursorAccept.Length)], transform.position);
                }
            }
            else if (InputMaster.DownKeyEsc)
            {
                // Escape only counts here when Activate was not pressed in the same frame.
                SetState(GameQuitState.NONE);
            }
        }
        else if (InputMaster.DownKeyEsc)
        {
            // Opens the dialog from game or inventory input with No preselected. The Escape that
            // closes the dialog cannot reopen it in the same frame, because this branch is skipped
            // when targetInput was QUIT at the start of the frame.
            SetState(GameQuitState.NO);
        }
    }

    /// <summary>
    /// Fades that belong to the old state end themselves on their next frame, and the newly started
    /// coroutines take over from the current alpha. The answer that is not selected fades to 0.3
    /// alpha instead of vanishing.
    /// </summary>
    private void SetState(GameQuitState newState)
    {
        gameQuitState = newState;
        switch (gameQuitState)
        {
            case GameQuitState.YES:
                open = true;
                InputMaster.targetInput = InputMaster.TargetInput.QUIT;
                StartCoroutine(this.BkgFadeIn());
                StartCoroutine(this.TextFadeIn(textQuestion));
                StartCoroutine(this.TextFadeMid(textNo));
                StartCoroutine(this.TextFadeIn(textYes));
                break;
            case GameQuitState.NO:
                open = true;
                InputMaster.targetInput = InputMaster.TargetInput.QUIT;
                StartCoroutine(this.BkgFadeIn());
                StartCoroutine(this.TextFadeIn(textQuestion));
                StartCoroutine(this.TextFadeMid(textYes));
                StartCoroutine(this.TextFadeIn(textNo));
                break;
            case GameQuitState.NONE:
                open = false;
                // Input returns to the inventory if it is still open, and otherwise to the game.
                if (InventoryMaster.open)
                {
                    InputMaster.targetInput = InputMaster.TargetInput.INVENTORY;
                }
                else
                {
                    InputMaster.targetInput = InputMaster.TargetInput.GAME;
                }
                StartCoroutine(this.BkgFadeOut());
                StartCoroutine(this.TextFadeOut(textQuestion));
                StartCoroutine(this.TextFadeOut(textNo));
                StartCoroutine(this.TextFadeOut(textYes));
                break;
        }
    }


    /// <summary>
    /// Raises the black background to 0.7 alpha at 2 per second (deltaTime / 0.5), so from fully
    /// clear it takes 0.35 s. The Min clamp makes it stop exactly at 0.7.
    /// </summary>
    private IEnumerator BkgFadeIn()
    {
        GameQuitState currentState = gameQuitState;

        float alpha = GetComponent<Renderer>().material.color.a;
        while (alpha < 0.7f)
        {
            alpha += Mathf.Min(Time.deltaTime / 0.5f, 0.7f - alpha);
            GetComponent<Renderer>().material.color = new Color(0f, 0f, 0f, alpha);

            yield return null;

            // A state change made since the last frame ends this fade here, leaving the coroutine
            // started by the newer SetState call to continue.
            if (gameQuitState != currentState)
            {
                break;
            }
        }
    }

    private IEnumerator BkgFadeOut()
    {
        GameQuitState currentState = gameQuitState;

        float alpha = GetComponent<Renderer>().material.color.a;
        while (alpha > 0f)
        {
            alpha -= Mathf.Min(Time.deltaTime / 0.5f, alpha);
            GetComponent<Renderer>().material.color = new Color(0f, 0f, 0f, alpha);

            yield return null;

            if (gameQuitState != currentState)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Brings text to full alpha at the same rate of 2 per second, so 0 to 1 takes 0.5 s.
    /// text.color.a holds last frame's alpha, so the clamp ends exactly on 1.
    /// </summary>
    private IEnumerator TextFadeIn(tk2dTextMesh text)
    {
        GameQuitState currentState = gameQuitState;

        float alpha = text.color.a;
        while (alpha < 1f)
        {
            alpha += Mathf.Min(Time.deltaTime / 0.5f, 1f - text.color.a);
            text.color = new Color(1f, 1f, 1f, alpha);

            yield return null;

            if (gameQuitState != currentState)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Moves text toward 0.3 alpha from either side and does nothing if it is already exactly 0.3.
    /// From 1 this takes 0.35 s; from 0 it takes 0.15 s.
    /// </summary>
    private IEnumerator TextFadeMid(tk2dTextMesh text)
    {
        GameQuitState currentState = gameQuitState;

        float alpha = text.color.a;
        if (alpha < 0.3f)
        {
            while (alpha < 0.3f)
            {
                alpha += Mathf.Min(Time.deltaTime / 0.5f, 0.3f - text.color.a);
                text.color = new Color(1f, 1f, 1f, alpha);

                yield return null;

                if (gameQuitState != currentState)
                {
                    break;
                }
            }
        }
        else if (alpha > 0.3f)
        {
            while (alpha > 0.3f)
            {
                alpha -= Mathf.Min(Time.deltaTime / 0.5f, text.color.a - 0.3f);
                text.color = new Color(1f, 1f, 1f, alpha);

                yield return null;

                if (gameQuitState != currentState)
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Lowers text alpha to 0, clamped so it never goes negative; from 1 this takes 0.5 s.
    /// </summary>
    private IEnumerator TextFadeOut(tk2dTextMesh text)
    {
        GameQuitState currentState = gameQuitState;

        float alpha = text.color.a;
        while (alpha > 0f)
        {
            alpha -= Mathf.Min(Time.deltaTime / 0.5f, text.color.a);
            text.color = new Color(1f, 1f, 1f, alpha);

            yield return null;

            if (gameQuitState != currentState)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Public so the texts can be refreshed when the language changes. Each ID is looked up in the
    /// text dictionary and cast with as, which gives null when the entry is not a string.
    /// </summary>
    public void ChangeLanguage()
    {
        textQuestion.text = GameMaster.textDisplay.textDictionary[questionTextID] as string;
        textYes.text = GameMaster.textDisplay.textDictionary[yesTextID] as string;
        textNo.text = GameMaster.textDisplay.textDictionary[noTextID] as string;
    }
}
