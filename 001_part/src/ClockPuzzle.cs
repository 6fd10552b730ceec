/*
 * Runs a rotating-disc puzzle that the player opens with the activate key while standing inside
 * this object's trigger. Update reads input and starts one coroutine at a time: ActivatePuzzle,
 * TurnDisc or DeactivatePuzzle. The shared moving flag guards them, and each coroutine clears it
 * when it ends, so input is ignored while a fade or turn plays. The state field picks the selected
 * disc by index into puzzlePiece. After each turn every piece's position is compared with its
 * solution; on a full match the puzzle fades out, runs the cutscene and disables its collider.
 */
using UnityEngine;
using System.Collections;

public class ClockPuzzle : MonoBehaviour
{
    [SerializeField]
    public ClockPuzzlePiece[] puzzlePiece;
    [SerializeField]
    public GameObject[] staticPieces;
    /// <summary>
    /// Seconds between the solution sound and the start of the fade-out.
    /// </summary>
    public float puzzleCompleteWaitDelay;

    [System.Serializable]
    public class ClockPuzzlePiece
    {
        public GameObject piece;
        /// <summary>
        /// Steps in a full circle; each step is 360 divided by this, so 12 gives 30 degrees.
        /// </summary>
        public int numberOfPositions;
        public int solutionPosition;

        /// <summary>
        /// Step index from 0 to numberOfPositions minus one; its inspector value sets the starting
        /// angle in Awake.
        /// </summary>
        public int currentPosition;
    }

    public enum ClockPuzzleState { MINUTE_DISC, HOURS_DISC, COMPLETE }
    /// <summary>
    /// Holds every puzzle and static sprite so the fades can change all their alphas together.
    /// </summary>
    private ArrayList sprites;

    void Awake()
    {
        foreach(ClockPuzzlePiece e in puzzlePiece)
        {
            // Snaps each disc to its starting step: with 12 positions and currentPosition 3 the z
            // rotation is 90 degrees.
            e.piece.transform.rotation = Quaternion.Euler(0, 0, 360f/e.numberOfPositions * e.currentPosition);
        }
        
        sprites = new ArrayList();
        foreach (ClockPuzzlePiece p in puzzlePiece)
        {
            tk2dSprite sprite = p.piece.GetComponent<tk2dSprite>();
            // Discs start dimmed to 0.7 grey and fully transparent; the fades change only alpha,
            // so the grey tint is kept.
            sprite.color = new Color(0.7f, 0.7f, 0.7f, 0);
            sprites.Add(sprite);
        }

        foreach (GameObject g in staticPieces)
        {
            tk2dSprite sprite = g.GetComponent<tk2dSprite>();
            sprite.color = new Color(1, 1, 1, 0);
            sprites.Add(sprite);
        }
        // Highlights disc 0, which the default state selects, still at zero alpha.
        puzzlePiece[0].piece.GetComponent<tk2dSprite>().color = new Color(1, 1, 1, 0);
    }

    /// <summary>
    /// MINUTE_DISC is 0 and HOURS_DISC is 1, matching puzzlePiece indices; COMPLETE is set only
    /// once the puzzle is solved.
    /// </summary>
    private ClockPuzzleState state;
    private bool activated;
    private bool moving;
    private bool onRange;

    public float turnRate = 1;
    public AudioClip[] selectSound;
    public AudioClip[] turnSound;
    public AudioClip solutionSound;

    public CutsceneTrigger cutscene;

	void Update ()
    {
        // Closed and idle: only the activate key, pressed while in range, opens the puzzle, and
        // the else keeps that press from also closing it.
        if (!activated && !moving)
        {
            if (onRange && InputMaster.DownKeyActivate)
            {
                activated = true;
                moving = true;
                StartCoroutine(ActivatePuzzle());
            }
        }
        else if(!moving)
        {
            // Hold keys rather than down keys, so a held direction turns step after step as each
            // turn clears moving.
            if (InputMaster.HoldKeyRight)
            {
                moving = true;
                StartCoroutine(TurnDisc(false));
            }
            else if (InputMaster.HoldKeyLeft)
            {
                moving = true;
                // The left key passes true, which increments currentPosition.
                StartCoroutine(TurnDisc(true));
            }

            if (InputMaster.DownKeyDown)
            {
                // Down selects the lower index and stops at MINUTE_DISC, so the index never drops
                // below 0.
                if (state != ClockPuzzleState.MINUTE_DISC)
                {
                    if (selectSound.Length > 0)
                        AudioSource.PlayClipAtPoint(selectSound[Random.Range(0, selectSound.Length)], this.transform.position);
                    // Dims the old disc and brightens the new one; these colors have alpha 1,
                    // matching the fully faded-in puzzle.
                    puzzlePiece[((int)state)].piece.GetComponent<tk2dSprite>().color = new Color(0.7f, 0.7f, 0.7f);
                    state = (ClockPuzzleState)((int)state - 1);
                    puzzlePiece[((int)state)].piece.GetComponent<tk2dSprite>().color = new Color(1, 1, 1);
                }
            }
            else if (InputMaster.DownKeyUp)
            {
                // Up selects the higher index and stops at HOURS_DISC, so selection never reaches
                // COMPLETE.
                if (state != ClockPuzzleState.HOURS_DISC)
                {
                    if (selectSound.Length > 0)
                        AudioSource.PlayClipAtPoint(selectSound[Random.Range(0, selectSound.Length)], this.transform.position);
                    puzzlePiece[((int)state)].piece.GetComponent<tk2dSprite>().color = new Color(0.7f, 0.7f, 0.7f);
                    state = (ClockPuzzleState)((int)state + 1);
                    puzzlePiece[((int)state)].piece.GetComponent<tk2dSprite>().color = new Color(1, 1, 1);
                }
            }

            // Not in the frame a turn starts, or the turn would clear moving before the fade ends.
            if(!moving && InputMaster.DownKeyActivate)
            {
                activated = false;
                moving = true;
                StartCoroutine(DeactivatePuzzle());
            }
        }
	}

    private IEnumerator ActivatePuzzle()
    {
        GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.CONTROL_LOCKED);
        var progress = 0f;
        while (progress < 1f)
        {
            // The step is clamped so progress lands exactly on 1, and the fade takes about one
            // second at any frame rate.
            progress += Mathf.Min(Time.deltaTime, 1 - progress);
            yield return null;
            // Alpha is applied after the yield, so the first visible change comes a frame after
            // activation.
            foreach(tk2dSprite sprite in sprites)
            {
                sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, progress);
            }
        }
        moving = false;
    }

    private IEnumerator DeactivatePuzzle()
    {
        var progress = 1f;
        while (progress > 0f)
        {
            // Clamped the same way, so progress stops at exactly 0 and the loop ends.
            progress -= Mathf.Min(Time.deltaTime, progress);
            yield return null;
            foreach (tk2dSprite sprite in sprites)
            {
                sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, progress);
            }
        }
        moving = false;
        // Control returns to the player only after the sprites are invisible.
        GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.STANDING);
    }
    
    private IEnumerator TurnDisc(bool right)
    {
        if(right)
        {
            // Wraps around: with 12 positions, stepping up from 11 gives 0 and stepping down from
            // 0 gives 11.
            puzzlePiece[((int)state)].currentPosition++;
            if (puzzlePiece[((int)state)].currentPosition >= puzzlePiece[((int)state)].numberOfPositions)
                puzzlePiece[((int)state)].currentPosition = 0;
        }
        else
        {
            puzzlePiece[((int)state)].currentPosition--;
            if (puzzlePiece[((int)state)].currentPosition < 0)
                puzzlePiece[((int)state)].currentPosition = puzzlePiece[((int)state)].numberOfPositions - 1;
        }

        Quaternion currentRotation = puzzlePiece[((int)state)].piece.transform.rotation;
        // The target is built from the stored step, not from the current rotation, so angles don't
        // drift over many turns.
        Quaternion targetRotation = Quaternion.Euler(0, 0, 360f / puzzlePiece[((int)state)].numberOfPositions * puzzlePiece[((int)state)].currentPosition);
        // Up or down in the same frame changes state while this runs, so the turn keeps its disc.
        var turned = puzzlePiece[((int)state)].piece;

        var progress = 0f;
        // The attached AudioSource is audible only while the disc moves; a one-shot clip plays
        // when it stops.
        this.GetComponent<AudioSource>().volume = 1;
        while (progress < 1f)
        {
            progress += Mathf.Min(Time.deltaTime * turnRate, 1 - progress);
            yield return null;
            turned.transform.rotation = Quaternion.Lerp(currentRotation, targetRotation, progress);
        }
        this.GetComponent<AudioSource>().volume = 0;
        if (turnSound.Length > 0)
            AudioSource.PlayClipAtPoint(turnSound[Random.Range(0, turnSound.Length)], this.transform.position);
        var complete = true;
        // Covers every entry in puzzlePiece, and the first mismatch ends the check.
        foreach(ClockPuzzlePiece e in puzzlePiece)
        {
            if(e.currentPosition != e.solutionPosition)
            {
                complete = false;
                break;
            }
        }
        if(complete)
        {
            // moving stays true from here on, so Update takes no input while the ending plays.
            state = ClockPuzzleState.COMPLETE;
            if(solutionSound != null)
                AudioSource.PlayClipAtPoint(solutionSound, this.transform.position);
            yield return new WaitForSeconds(puzzleCompleteWaitDelay);
            activated = false;
            // With onRange cleared, the activate key no longer opens the puzzle unless a new
            // trigger enter sets it again.
            onRange = false;
            // The fade is started but not awaited, so the cutscene begins half a second into it.
            StartCoroutine(DeactivatePuzzle());
            yield return new WaitForSeconds(0.5f);
            cutscene.Run();
            this.GetComponent<Collider>().enabled = false;
        }
        else
        {
            moving = false;
        }
    }

    private void OnTriggerEnter(Collider collider)
    {
        // Only the player's collider counts; other objects entering the trigger are ignored.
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
