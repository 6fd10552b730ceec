/*
 * Runs a disc puzzle that the player works from inside its trigger. The activate key fades the
 * puzzle sprites in and locks player control. Left and right turn the selected disc one position,
 * the down and up keys move the selection, and the activate key again fades the puzzle out. The
 * state field both indexes the selected disc and marks completion. The moving flag blocks input
 * while a fade or turn coroutine runs, and each coroutine clears it when it ends. After every turn
 * all discs are compared with their solution positions. A full match spins up the gear, fades the
 * puzzle out, runs the cutscene and disables the collider.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CavePuzzle : MonoBehaviour
{
    /// <summary>
    /// The positions split a full turn evenly, and currentPosition runs from 0 to numberOfPositions
    /// - 1 and sets the disc's z angle. For example, 12 positions at position 3 gives 90 degrees.
    /// </summary>
    [System.Serializable]
    public class CavePuzzlePiece
    {
        public GameObject piece;
        public int numberOfPositions;
        public int solutionPosition;
        public int currentPosition;
    };
    /// <summary>
    /// Indexed by the disc states (MONTHS_DISC 0, DAYS_DISC 1, HOURS_DISC 2), so it needs at least
    /// three entries.
    /// </summary>
    public CavePuzzlePiece[] puzzlePiece;
    public GameObject[] staticPieces;
    public GameObject gear;
    public float gearTurnRate;
    public float puzzleCompleteWaitDelay;
    private float actualGearTurnRate;
    /// <summary>
    /// Every sprite that fades with the puzzle: the discs, the static pieces and the gear,
    /// collected in Awake.
    /// </summary>
    private ArrayList sprites;
    /// <summary>
    /// The first three values double as indices into puzzlePiece and give the selection order;
    /// state-- and state++ step through their underlying ints.
    /// </summary>
    public enum CavePuzzleState
    {
        MONTHS_DISC,
        DAYS_DISC,
        HOURS_DISC,
        COMPLETE
    };
    private CavePuzzleState state;
    private bool activated;
    /// <summary>
    /// Set before any fade or turn coroutine starts and cleared by that coroutine, so Update reads
    /// no input in between.
    /// </summary>
    private bool moving;
    private bool onRange;

    //Colors and stuff
    public static Color selectedColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    public static Color unSelectedColor = new Color(0.3f, 0.3f, 0.3f, 1f);
    /// <summary>
    /// Same hues with zero alpha, so every sprite starts invisible and only the fade-in raises
    /// alpha.
    /// </summary>
    private Color baseColor = new Color(selectedColor.r, selectedColor.g, selectedColor.b, 0f);
    private Color baseUnselectedColor = new Color(unSelectedColor.r, unSelectedColor.g, unSelectedColor.b, 0f);

    //Sound
    public AudioClip[] selectSound;
    public AudioClip[] turnSound;
    public AudioClip solutionSound;

    /// <summary>
    /// Turn speed: a turn lasts 1 / turnRate seconds, for example 0.5 s at 2.
    /// </summary>
    public float turnRate = 1f;

    public CutsceneTrigger cutscene;

    void Awake()
    {        
        foreach (CavePuzzlePiece disc in puzzlePiece)
        {
            // Uses the same angle formula as TurnDisc, so a disc starts exactly on its position.
            disc.piece.transform.rotation = Quaternion.Euler(0, 0, (360f / disc.numberOfPositions) * disc.currentPosition);
        }
        sprites = new ArrayList();        
        foreach (CavePuzzlePiece disc in puzzlePiece)
        {
            tk2dSprite sprite = disc.piece.GetComponent<tk2dSprite>();
            sprite.color = baseUnselectedColor;
            sprites.Add(sprite);
        }
        foreach (GameObject staticPiece in staticPieces)
        {
            tk2dSprite sprite = staticPiece.GetComponent<tk2dSprite>();
            sprite.color = baseColor;
            sprites.Add(sprite);
        }
        tk2dSprite gearSprite = gear.GetComponent<tk2dSprite>();
        gearSprite.color = baseColor;
        sprites.Add(gearSprite);
        // The default state is MONTHS_DISC, so the first disc starts with the bright colour, still
        // transparent.
        puzzlePiece[0].piece.GetComponent<tk2dSprite>().color = baseColor;
    }

    void Update()
    {
        if(state == CavePuzzleState.COMPLETE)
        {
            // Speeds up over time: after puzzleCompleteWaitDelay seconds the gear turns
            // gearTurnRate turns per second. For example, a rate of 2 and a delay of 4 s reach 2
            // turns per second at 4 s.
            actualGearTurnRate += gearTurnRate * Time.deltaTime / puzzleCompleteWaitDelay;
            gear.transform.Rotate(0, 0, 360 * actualGearTurnRate *  Time.deltaTime);
        }
        // Standby means neither open nor busy, and opening needs the player in range.
        if (!activated && !moving)
        {
            //Puzzle is on standby
            if (onRange && InputMaster.DownKeyActivate)
            {                
                activated = true;
                moving = true;
                // moving is set first, so input waits until the fade-in ends.
                StartCoroutine(ActivatePuzzle());
            }
        }
        else if(!moving)
        {
            //Puzzle is active
            if (InputMaster.HoldKeyLeft)
            {
                moving = true;
                StartCoroutine(TurnDisc(false));
            }
            else if (InputMaster.HoldKeyRight)
            {
                moving = true;
                StartCoroutine(TurnDisc(true));
            }

            if (InputMaster.DownKeyDown)
            {
                // The selection stops at the first disc going down.
                if (state != CavePuzzleState.MONTHS_DISC)
                {
                    if (selectSound.Length > 0)
                    {
                        // Random.Range with ints excludes the upper bound, so Length lets every clip
                        // be picked.
                        AudioSource.PlayClipAtPoint(selectSound[Random.Range(0, selectSound.Length)], transform.position);
                    }
                    // Dims the old disc and lights the new one at full alpha.
                    puzzlePiece[(int)state].piece.GetComponent<tk2dSprite>().color = unSelectedColor;
                    state--;
                    puzzlePiece[(int)state].piece.GetComponent<tk2dSprite>().color = selectedColor;
                }
                
            }
            else if (InputMaster.DownKeyUp)
            {
                // The selection stops at the last disc going up, so it never reaches COMPLETE.
                if (state != CavePuzzleState.HOURS_DISC)
                {
                    if (selectSound.Length > 0)
                    {
                        AudioSource.PlayClipAtPoint(selectSound[Random.Range(0, selectSound.Length)], transform.position);
                    }
                    puzzlePiece[(int)state].piece.GetComponent<tk2dSprite>().color = unSelectedColor;
                    state++;
                    puzzlePiece[(int)state].piece.GetComponent<tk2dSprite>().color = selectedColor;
                }                
            }
            // Not in the frame a turn starts, or the turn would clear moving before the fade ends.
            if (!moving && InputMaster.DownKeyActivate)
            {
                activated = false;
                moving = true;
                StartCoroutine(DeactivatePuzzle());
            }
        }
    }
    IEnumerator ActivatePuzzle()
    {
        // Control stays locked while the puzzle is open, and DeactivatePuzzle returns it to
        // STANDING.
        GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.CONTROL_LOCKED);
        float progress = 0.0f;
        while(progress < 1.0f)
        {
            // The clamp ends progress at exactly 1, so the last frame sets full alpha after about
            // one second.
            progress += Mathf.Min(Time.deltaTime, 1-progress);
            yield return null;
            foreach(tk2dSprite sprite in sprites)
            {
                sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, progress);
            }
        }
        // Only now does Update accept disc input.
        moving = false;
    }
    IEnumerator DeactivatePuzzle()
    {
        
        float progress = 1.0f;
        while (progress > 0.0f)
        {
            // Mirrors the fade-in, and the clamp stops progress at exactly 0.
            progress -= Mathf.Min(Time.deltaTime, progress);
            yield return null;
            foreach (tk2dSprite sprite in sprites)
            {
                sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, progress);
            }
        }
        moving = false;
        // Control returns only once the sprites are fully transparent.
        GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.STANDING);

    }
    IEnumerator TurnDisc(bool right)
    {
        //First we move the position of the current piece
        if (right)
        {
            // Wraps around: with 12 positions, right from 11 gives 0 and left from 0 gives 11.
            puzzlePiece[(int)state].currentPosition++;
            if(puzzlePiece[(int)state].currentPosition >= puzzlePiece[(int)state].numberOfPositions)
            {
                puzzlePiece[(int)state].currentPosition = 0;
            }
        }
        else
        {
            puzzlePiece[(int)state].currentPosition--;
            if (puzzlePiece[(int)state].currentPosition < 0)
            {
                puzzlePiece[(int)state].currentPosition = puzzlePiece[(int)state].numberOfPositions - 1;
            }
        }

        //Then we start the visual representation of the movement
        Quaternion currentRotation = puzzlePiece[(int)state].piece.transform.rotation;        
        Quaternion targetRotation = Quaternion.Euler(0, 0, 360f / puzzlePiece[(int)state].numberOfPositions * puzzlePiece[(int)state].currentPosition);
        // Up or down in the same frame changes state while this runs, so the turn keeps its disc.
        GameObject turned = puzzlePiece[(int)state].piece;

        float progress = 0.0f;
            // This object's AudioSource is loud only while a turn runs.
            GetComponent<AudioSource>().volume = 1.0f;
        while (progress < 1.0f)
        {
            // turnRate scales the step, and the clamp lands the disc exactly on its target.
            progress += Mathf.Min(Time.deltaTime * turnRate, 1.0f - progress);
            yield return null;
            turned.transform.rotation = Quaternion.Lerp(currentRotation, targetRotation, progress);
        }
        GetComponent<AudioSource>().volume = 0.0f;
        if(turnSound.Length > 0)
        {
            AudioSource.PlayClipAtPoint(turnSound[Random.Range(0, turnSound.Length)], transform.position);
        }
        // Checks every disc, not just the turned one, and stops at the first mismatch.
        bool solution = true;
        foreach (CavePuzzlePiece disc in puzzlePiece)
        {
            if (disc.currentPosition != disc.solutionPosition)
            {
                solution = false;
                break;
            }
        }
        if (solution)
        {
            // COMPLETE starts the gear spin in Update, and moving stays set until DeactivatePuzzle
            // clears it.
            state = CavePuzzleState.COMPLETE;
            //Play Sound
            if (solutionSound)
            {
                AudioSource.PlayClipAtPoint(solutionSound, transform.position);
            }
            yield return new WaitForSeconds(puzzleCompleteWaitDelay);
            activated = false;
            // With onRange cleared and the collider switched off below, Update's standby branch
            // cannot reopen the puzzle once moving clears.
            onRange = false;
            StartCoroutine(DeactivatePuzzle());
            // The fade-out runs alongside, so the cutscene starts half a second into its
            // one-second fade.
            yield return new WaitForSeconds(.5f);
            cutscene.Run();
            GetComponent<Collider>().enabled = false;
        }
        else
        {
            // Only a non-solving turn frees input here.
            moving = false;
        }
    }


    //Detect if player is on range
    private void OnTriggerEnter(Collider collider)
    {
        // Any collider but the player's is ignored.
        if (collider == GameMaster.player.GetComponent<Collider>())
        {
            onRange = true;
        }
    }
    private void OnTriggerExit(Collider collider)
    {
        if (collider == GameMaster.player.GetComponent<Collider>())
        {
            onRange = false;
        }
    }
}
