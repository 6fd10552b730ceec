/*
 * Sliding-piece puzzle that the player opens with the activate key while inside its trigger.
 * Opening locks player control and fades every piece sprite in. Left and right select a piece, and
 * up and down slide it between positions 0 and 2 while its gadget piece moves a tenth as far. The
 * moving flag blocks input during fades and slides. After each slide every piece is compared with
 * its solution, and when all match, the puzzle fades out, runs the cutscene and disables its
 * collider.
 */
using UnityEngine;
using System.Collections;

public class RuinPuzzle : MonoBehaviour
{
    public RuinPuzzlePiece[] pieces;
    int currentPiece;
    public GameObject[] staticPieces;
    bool activated;
    bool moving;
    bool onRange;
    public float moveRate;
    public float moveRange;
    /// <summary>
    /// Holds the sprites of both the movable and the static pieces, and the fade coroutines change
    /// only the alpha of each entry.
    /// </summary>
    System.Collections.ArrayList sprites;

    public AudioClip[] selectSound;
    public AudioClip[] moveSound;
    public AudioClip solutionSound;

    public CutsceneTrigger cutscene;

    void Awake()
    {
        sprites = new System.Collections.ArrayList();
        foreach (RuinPuzzlePiece piece in pieces) {
            tk2dSprite sprite = piece.piece.GetComponent<tk2dSprite>();
            // Every sprite starts fully transparent, with unselected pieces gray and the selected
            // one white, so the fades only need to change alpha.
            sprite.color = new Color(0.5f, 0.5f, 0.5f, 0);
            sprites.Add(sprite);
        }
        pieces[currentPiece].piece.GetComponent<tk2dSprite>().color = new Color(1, 1, 1, 0);
        foreach (GameObject staticPiece in staticPieces) {
            tk2dSprite sprite = staticPiece.GetComponent<tk2dSprite>();
            sprite.color = new Color(1, 1, 1, 0);
            sprites.Add(sprite);
        }
    }

	void Update ()
    {
        // Activate puzzle if player is in range and presses the action button.
        if (!activated && !moving) {
            // Setting moving before the fade starts keeps the next branch from reading input until
            // ActivatePuzzle finishes.
            if (onRange && InputMaster.DownKeyActivate) {
                activated = true;
                moving = true;
                StartCoroutine(ActivatePuzzle());
            }
        }
        
        // Puzzle operation
        else if (!moving) {

            // Selecting the appropriate piece:
            // Right
            if (InputMaster.DownKeyRight) {
                // Selection is kept to indices 0 to 5. The three-argument Color sets alpha to 1,
                // which matches the faded-in state.
                if (currentPiece < 5) {
                    if (selectSound.Length != 0) {
                        AudioSource.PlayClipAtPoint(
                            selectSound[Random.Range(0, selectSound.Length)],
                            transform.position);
                    }
                    pieces[currentPiece].piece.GetComponent<tk2dSprite>().color =
                        new Color(0.5f, 0.5f, 0.5f);
                    ++currentPiece;
                    pieces[currentPiece].piece.GetComponent<tk2dSprite>().color =
                        new Color(1, 1, 1);
                }
            }
            // Left
            else if (InputMaster.DownKeyLeft) {
                if (currentPiece > 0) {
                    if (selectSound.Length != 0) {
                        AudioSource.PlayClipAtPoint(
                            selectSound[Random.Range(0, selectSound.Length)],
                            transform.position);
                    }
                    pieces[currentPiece].piece.GetComponent<tk2dSprite>().color =
                        new Color(0.5f, 0.5f, 0.5f);
                    --currentPiece;
                    pieces[currentPiece].piece.GetComponent<tk2dSprite>().color =
                        new Color(1, 1, 1);
                }
            }

            // Moving the appropriate piece:
            // Up
            if (InputMaster.DownKeyUp) {
                // Up lowers currentPosition and slides the sprite up by moveRange (delta 1). Down
                // raises currentPosition and slides the sprite down, and positions stay within 0
                // to 2.
                if (pieces[currentPiece].currentPosition > 0) {
                    --pieces[currentPiece].currentPosition;
                    moving = true;
                    StartCoroutine(MovePiece(pieces[currentPiece], 1));
                }
            }
            // Down
            else if (InputMaster.DownKeyDown) {
                if (pieces[currentPiece].currentPosition < 2) {
                    ++pieces[currentPiece].currentPosition;
                    moving = true;
                    StartCoroutine(MovePiece(pieces[currentPiece], -1));
                }
            }


            // Deactivate puzzle, but not in the frame a slide starts, or the slide would clear
            // moving before the fade ends.
            if (!moving && InputMaster.DownKeyActivate) {
                activated = false;
                moving = true;
                StartCoroutine(DeactivatePuzzle());
            }
        }
    }

    IEnumerator ActivatePuzzle()
    {
        GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.CONTROL_LOCKED);
        float progress = 0;

        while (progress < 1.0f) {
            // Clamping the step makes progress end at exactly 1. With frames of 0.3 seconds it
            // goes 0.3, 0.6, 0.9, 1.0, so the fade lasts about one second.
            progress += Mathf.Min(Time.deltaTime, 1.0f - progress);
            yield return null;

            foreach (tk2dSprite sprite in sprites) {
                sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, progress);
            }
        }

        moving = false;
    }

    IEnumerator DeactivatePuzzle()
    {
        float progress = 1.0f;

        while (progress > 0.0f) {
            if (activated)
                break;

            progress -= Mathf.Min(Time.deltaTime, progress);
            yield return null;

            foreach (tk2dSprite sprite in sprites) {
                sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, progress);
            }
        }

        moving = false;

        // Control returns to the player only after the fade-out, both on exit and after solving.
        GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.STANDING);
    }

    IEnumerator MovePiece(RuinPuzzlePiece currentPiece, int delta)
    {
        Vector3 currentPosition = currentPiece.piece.transform.position;
        Vector3 targetPosition = 
            new Vector3(currentPosition.x,
                        currentPosition.y + moveRange*delta,
                        currentPosition.z);

        // The gadget piece moves in the same direction by a tenth of moveRange, so with moveRange
        // 2 the sprite moves 2 units and the gadget 0.2.
        Vector3 gadgetPosition = currentPiece.gadgetPiece.transform.position;
        Vector3 targetGadgetPosition =
            new Vector3(gadgetPosition.x,
                        gadgetPosition.y + moveRange / 10 *delta,
                        gadgetPosition.z);

        float progress = 0;

        // The object's AudioSource is made audible only while the piece slides.
        gameObject.GetComponent<AudioSource>().volume = 1;

        while (progress < 1.0f) {
            // moveRate scales the slide speed, so at moveRate 2 a slide takes about half a second.
            progress += Mathf.Min(Time.deltaTime * moveRate, 1.0f - progress);
            yield return null;

            currentPiece.piece.transform.position =
                Vector3.Lerp(currentPosition, targetPosition, progress);
            currentPiece.gadgetPiece.transform.position =
                Vector3.Lerp(gadgetPosition, targetGadgetPosition, progress);
        }

        gameObject.GetComponent<AudioSource>().volume = 0;

        if (moveSound.Length != 0) {
            AudioSource.PlayClipAtPoint(moveSound[Random.Range(0, moveSound.Length)], transform.position);
        }

        // Check the pieces to see if all correspond to their solutions
        bool pieceDifference = false;
        // Update changes currentPosition before the slide starts, so this check already sees the
        // new position.
        foreach (RuinPuzzlePiece piece in pieces) {
            if (piece.currentPosition != piece.solutionPosition)
                pieceDifference = true;
        }

        // Only an unsolved puzzle hands input back by clearing moving. A solved one keeps moving
        // set until DeactivatePuzzle finishes.
        if (!pieceDifference) {
            // If it got to this part, then the puzzle was solved
            if (solutionSound) {
                AudioSource.PlayClipAtPoint(solutionSound, transform.position);
            }
            yield return new WaitForSeconds(1.0f);

            // Clearing onRange stops the puzzle from reopening until the player enters the trigger
            // again, and the collider is disabled shortly after.
            activated = false;
            onRange = false;
            StartCoroutine(DeactivatePuzzle());

            yield return new WaitForSeconds(1.0f);

            // ENABLE CUTSCENE
            cutscene.Run();
            GetComponent<Collider>().enabled = false;
        }
        else moving = false;
    }

    void OnTriggerEnter(Collider collider)
    {
        // Player enters range of the puzzle
        if (collider == GameMaster.player.GetComponent<Collider>()) {
            onRange = true;
        }
    }

    void OnTriggerExit(Collider collider)
    {
        // Player exits range
        if (collider == GameMaster.player.GetComponent<Collider>()) {
            onRange = false;
        }
    }

    [System.Serializable]
    public class RuinPuzzlePiece
    {
        public GameObject piece;
        public GameObject gadgetPiece;
        public int currentPosition;
        public int solutionPosition;
    }
}
