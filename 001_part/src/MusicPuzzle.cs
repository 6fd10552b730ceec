/*
 * Runs a sliding puzzle that the player opens with the activate key while inside this object's
 * trigger. Left and right select a piece from index 0 to 7, and up and down slide it between three
 * slots. Each slide also moves a linked gadget piece a tenth as far. The shared moving flag lets
 * only one coroutine run at a time. After each slide every piece is compared with its solution; on
 * a full match the puzzle fades out, runs the cutscene and disables its collider.
 */
using UnityEngine;
using System.Collections;

public class MusicPuzzle : MonoBehaviour
{
    [System.Serializable]
    public class RuinPuzzlePiece
    {
        public GameObject piece;
        public GameObject gadgetPiece;
        /// <summary>
        /// Slot index from 0 to 2; moving up lowers it, so 0 is the highest slot.
        /// </summary>
        public int currentPosition;
        public int solutionPosition;
    }

    public RuinPuzzlePiece[] pieces;
    /// <summary>
    /// Index of the selected piece, kept between 0 and 7 by the left and right guards.
    /// </summary>
    private int currentPiece;
    public GameObject[] staticPieces;
    private bool activated;
    /// <summary>
    /// True while a fade or slide runs; Update starts nothing else until it is cleared.
    /// </summary>
    private bool moving;
    private bool onRange;
    /// <summary>
    /// Multiplies deltaTime during a slide, so a rate of 2 finishes it in about half a second.
    /// </summary>
    public float moveRate;
    /// <summary>
    /// World units a piece moves per slot step; its gadget piece moves a tenth of this.
    /// </summary>
    public float moveRange;
    private ArrayList sprites;
    public AudioClip[] selectSound;
    public AudioClip[] moveSound;
    public AudioClip solutionSound;

    public CutsceneTrigger cutscene;

    // Use this for initialization
    void Awake ()
    {
        sprites = new ArrayList();
        foreach (RuinPuzzlePiece p in pieces)
        {
            tk2dSprite sprite = p.piece.GetComponent<tk2dSprite>();
            sprite.color = new Color(0.7f, 0.7f, 0.7f, 0);
            sprites.Add(sprite);
        }
        // Highlights the starting piece, index 0, at zero alpha after the loop has dimmed it.
        pieces[currentPiece].piece.GetComponent<tk2dSprite>().color = new Color(1, 1, 1, 0);
        foreach (GameObject g in staticPieces)
        {
            tk2dSprite sprite = g.GetComponent<tk2dSprite>();
            sprite.color = new Color(1, 1, 1, 0);
            sprites.Add(sprite);
        }
    }
	
	// Update is called once per frame
	void Update ()
	{
        // The else keeps the press that opens the puzzle from also closing it in the same frame.
        if (!activated && !moving)
        {
            if (onRange && InputMaster.DownKeyActivate)
            {
                activated = true;
                moving = true;
                StartCoroutine(ActivatePuzzle());
            }
        }
        else if (!moving)
        {
            // Down keys act once per press, so holding a key moves the selection only one step.
            if (InputMaster.DownKeyRight)
            {
                if (currentPiece < 7)
                {
                    if (selectSound.Length > 0)
                        AudioSource.PlayClipAtPoint(selectSound[Random.Range(0, selectSound.Length)], this.transform.position);
                    pieces[currentPiece].piece.GetComponent<tk2dSprite>().color = new Color(0.7f, 0.7f, 0.7f);
                    currentPiece++;
                    pieces[currentPiece].piece.GetComponent<tk2dSprite>().color = new Color(1, 1, 1);
                }
            }
            else if (InputMaster.DownKeyLeft)
            {
                if (currentPiece > 0)
                {
                    if (selectSound.Length > 0)
                        AudioSource.PlayClipAtPoint(selectSound[Random.Range(0, selectSound.Length)], this.transform.position);
                    pieces[currentPiece].piece.GetComponent<tk2dSprite>().color = new Color(0.7f, 0.7f, 0.7f);
                    currentPiece--;
                    pieces[currentPiece].piece.GetComponent<tk2dSprite>().color = new Color(1, 1, 1);
                }
            }

            // Selection is handled before sliding in the same frame, so a slide uses the newly
            // selected piece.
            if (InputMaster.DownKeyUp)
            {
                if (pieces[currentPiece].currentPosition > 0)
                {
                    // The stored slot changes before the animation, so the completion check
                    // afterwards sees the new value.
                    pieces[currentPiece].currentPosition--;
                    moving = true;
                    StartCoroutine(MovePiece(pieces[currentPiece], 1));
                }
            }
            else if (InputMaster.DownKeyDown)
            {
                // An upper bound of 2 gives three slots: 0, 1 and 2.
                if (pieces[currentPiece].currentPosition < 2)
                {
                    pieces[currentPiece].currentPosition++;
                    moving = true;
                    StartCoroutine(MovePiece(pieces[currentPiece], -1));
                }
            }

            // Not in the frame a slide starts, or the slide would clear moving before the fade ends.
            if (!moving && InputMaster.DownKeyActivate)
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
            progress += Mathf.Min(Time.deltaTime, 1 - progress);
            yield return null;
            foreach (tk2dSprite sprite in sprites)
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
            // The fade stops early if activated is set again, and control is still handed back to
            // the player below.
            if (activated)
            {
                break;
            }
            progress -= Mathf.Min(Time.deltaTime, progress);
            yield return null;
            foreach (tk2dSprite sprite in sprites)
            {
                sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, progress);
            }
        }
        moving = false;
        GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.STANDING);
    }

    private IEnumerator MovePiece(RuinPuzzlePiece currentPiece, int delta)
    {
        // The parameter currentPiece hides the field of the same name, so this slide keeps the
        // piece it was given.
        Vector3 currentPosition = currentPiece.piece.transform.position;
        // A positive delta moves the piece up: with moveRange 0.5 the piece rises 0.5 and the
        // gadget rises 0.05.
        Vector3 targetPosition = new Vector3(currentPosition.x, currentPosition.y + (moveRange * delta), currentPosition.z);
        Vector3 gadgetPosition = currentPiece.gadgetPiece.transform.position;
        Vector3 targetGadgetPosition = new Vector3(gadgetPosition.x, gadgetPosition.y + (moveRange/10 * delta), gadgetPosition.z);


        var progress = 0f;
        this.GetComponent<AudioSource>().volume = 1;
        while (progress < 1f)
        {
            // Clamped so progress ends at exactly 1 and the piece lands on its target.
            progress += Mathf.Min(Time.deltaTime * moveRate, 1 - progress);
            yield return null;
            currentPiece.piece.transform.position = Vector3.Lerp(currentPosition, targetPosition, progress);
            currentPiece.gadgetPiece.transform.position = Vector3.Lerp(gadgetPosition, targetGadgetPosition, progress);
        }
        // The attached source is audible only while the piece moves.
        this.GetComponent<AudioSource>().volume = 0;
        if (moveSound.Length > 0)
            AudioSource.PlayClipAtPoint(moveSound[Random.Range(0, moveSound.Length)], this.transform.position);
        var complete = true;
        foreach (RuinPuzzlePiece e in pieces)
        {
            if (e.currentPosition != e.solutionPosition)
            {
                complete = false;
                break;
            }
        }
        if (complete)
        {
            if (solutionSound != null)
                AudioSource.PlayClipAtPoint(solutionSound, this.transform.position);
            // Waits a fixed one second before fading out, then another second before starting the
            // cutscene.
            yield return new WaitForSeconds(1);
            activated = false;
            // moving stays true, so no input is read while the ending plays.
            onRange = false;
            StartCoroutine(DeactivatePuzzle());
            yield return new WaitForSeconds(1);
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
        // Only the player's collider sets the range flag.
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
