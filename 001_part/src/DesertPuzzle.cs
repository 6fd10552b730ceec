/*
 * Runs a puzzle of rotating discs that the player operates from inside its trigger. The activate
 * key locks player control and moves the camera to an overview. Up and down pick a disc, left and
 * right turn it one step, and activate again hands control back. The moving flag blocks input
 * while any coroutine runs. When every disc matches its solution after a turn, the puzzle plays a
 * sound, closes itself, runs the cutscene and disables its own collider.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DesertPuzzle : MonoBehaviour
{

	//variables
	[System.Serializable]
	public class DesertPuzzlePiece
	{
		public GameObject piece;
		/// <summary>
		/// Positions split a full turn evenly, and after each turn currentPosition stays in the
		/// range 0 to numberOfPositions - 1.
		/// </summary>
		public int numberOfPositions;
		public int solutionPosition;
		public int currentPosition;
	}

	public DesertPuzzlePiece[] puzzlePiece;

	/// <summary>
	/// The state values 0, 1 and 2 index puzzlePiece directly, so the array needs at least three
	/// pieces, and only the first three can be selected.
	/// </summary>
	public enum DesertPuzzleState { BOTTOM, MIDDLE, TOP }
	private DesertPuzzleState state = DesertPuzzleState.MIDDLE;
	
	private bool activated;
	/// <summary>
	/// True while ActivatePuzzle, DeactivatePuzzle or TurnDisc runs; Update ignores all input then.
	/// </summary>
	private bool moving;
	private bool onRange;

	public GameObject cameraFocus;

	public AudioClip[] selectSound;
	public AudioClip[] turnSound;
	public AudioClip solutionSound;

	public float turnRate = 1;

	public CutsceneTrigger cutscene;

	void Awake()
	{
		// Example: 8 positions with currentPosition 3 gives 45 × 3 = 135 degrees about y.
		foreach (DesertPuzzlePiece piece in puzzlePiece)
		{
			//set pieces to initial positions, correcting discrepancies in between editor and gameplay
			piece.piece.transform.localRotation = Quaternion.Euler(0, (360f / piece.numberOfPositions) * piece.currentPosition, 0);
		}
		
	}


	void Update()
	{
		//if it wasn't activated yet and player is in range and uses action key, activate it
		if (!activated && !moving)
		{
			if (onRange)
			{
				if (InputMaster.DownKeyActivate)
				{
					
					activated = true;
					moving = true;
					StartCoroutine(ActivatePuzzle());
				}
			}
		}
		//if it already is active
		else if (!moving)
		{
			if (InputMaster.HoldKeyLeft)
			{
				moving = true;
				if (turnSound.Length > 0)
				{
					AudioSource.PlayClipAtPoint(turnSound[Random.Range(0, turnSound.Length)], transform.position);
				}
				StartCoroutine(TurnDisc(false));
			}
			else if (InputMaster.HoldKeyRight)
			{
				moving = true;
				if (turnSound.Length > 0)
				{
					AudioSource.PlayClipAtPoint(turnSound[Random.Range(0, turnSound.Length)], transform.position);
				}
				StartCoroutine(TurnDisc(true));
			}

			//change state
			if (InputMaster.DownKeyDown)
			{
				if (state != DesertPuzzleState.BOTTOM)
				{
					if (selectSound.Length > 0)
					{
						AudioSource.PlayClipAtPoint(selectSound[Random.Range(0, selectSound.Length)], transform.position);
					}
					// The previously selected disc is dimmed to 0.7 gray and the new one is drawn
					// white, which marks the selection.
					puzzlePiece[(int)(state)].piece.GetComponent<Renderer>().material.color = new Color(0.7f, 0.7f, 0.7f, 1);
					state--;
					puzzlePiece[(int)(state)].piece.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 1);
				}
			}
			else if (InputMaster.DownKeyUp)
			{
				if (state != DesertPuzzleState.TOP)
				{
					if (selectSound.Length > 0)
					{
						AudioSource.PlayClipAtPoint(selectSound[Random.Range(0, selectSound.Length)], transform.position);
					}
					puzzlePiece[(int)(state)].piece.GetComponent<Renderer>().material.color = new Color(0.7f, 0.7f, 0.7f, 1);
					state++;
					puzzlePiece[(int)(state)].piece.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 1);
				}
			}

			//deactivate, but not in the frame a turn starts, or the turn would run on after control is given back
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
		GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.CONTROL_LOCKED);
		GameMaster.mainCamera.GetComponent<CameraControl>().StartOverview(cameraFocus.transform.position);
		yield return null;
		foreach (DesertPuzzlePiece piece in puzzlePiece)
		{
			if (piece != puzzlePiece[(int)state])
			{
				piece.piece.GetComponent<Renderer>().material.color = new Color(0.7f, 0.7f, 0.7f, 1);
			}
		}
		moving = false;
	}

	IEnumerator DeactivatePuzzle()
	{
		GameMaster.mainCamera.GetComponent<CameraControl>().StopOverview();
		yield return null;
		foreach (DesertPuzzlePiece piece in puzzlePiece)
		{
			if (piece != puzzlePiece[(int)state])
			{
				piece.piece.GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 1);
			}
		}
		moving = false;
		GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.STANDING);
	}

	IEnumerator TurnDisc(bool right)
	{
		//update current value
		if (right)
		{
			// Wraps around: with 6 positions, turning right from 5 gives 0 and turning left from 0
			// gives 5.
			puzzlePiece[(int)state].currentPosition++;
			if (puzzlePiece[(int)state].currentPosition >= puzzlePiece[(int)state].numberOfPositions)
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

		Quaternion currentRotation = puzzlePiece[(int)state].piece.transform.localRotation;
		Quaternion targetRotation = Quaternion.Euler(0, (360f / puzzlePiece[(int)state].numberOfPositions) * puzzlePiece[(int)state].currentPosition, 0);
		// Up or down in the same frame changes state while this runs, so the turn keeps its disc.
		GameObject turned = puzzlePiece[(int)state].piece;

		//move towards the point
		float progress = 0;
		// This object's own AudioSource is audible only while a disc is turning.
		GetComponent<AudioSource>().volume = 1;
		// Min keeps the last step from overshooting, so progress ends at exactly 1 and the disc
		// lands on its target; with turnRate 1 a turn takes about one second, and the rotation is
		// applied after each yield.
		while (progress < 1)
		{
			//update progress
			progress += Mathf.Min(Time.deltaTime * turnRate, 1 - progress);
			yield return null;

			//rotate
			turned.transform.localRotation = Quaternion.Lerp(currentRotation, targetRotation, progress);
		}
		GetComponent<AudioSource>().volume = 0;
		if (turnSound.Length > 0)
		{
			AudioSource.PlayClipAtPoint(turnSound[Random.Range(0, turnSound.Length)], transform.position);
		}

		//check if the puzzle's complete
		bool complete = true;
		// Solved only when every piece, not just the selected one, sits at its solutionPosition.
		foreach (DesertPuzzlePiece pointer in puzzlePiece)
		{
			if (pointer.currentPosition != pointer.solutionPosition)
			{
				complete = false;
				break;
			}
		}
		if (complete)
		{
			if (solutionSound)
            {
				AudioSource.PlayClipAtPoint(solutionSound, transform.position);
			}
			yield return new WaitForSeconds(1f);
			// Clearing activated and onRange, and later disabling the collider, keeps the solved
			// puzzle from starting again; moving stays true until DeactivatePuzzle clears it.
			activated = false;
			onRange = false;
			StartCoroutine(DeactivatePuzzle());
			yield return new WaitForSeconds(1f);
			cutscene.Run();
			GetComponent<Collider>().enabled = false;
		}
		else
		{
			// Input is released here only for an unsolved puzzle; a solved one releases it through
			// DeactivatePuzzle.
			moving = false;
		}
	}

	void OnTriggerEnter(Collider collider)
	{
		if (collider == GameMaster.player.GetComponent<Collider>())
		{
			onRange = true;
		}
	}

	void OnTriggerExit(Collider collider)
	{
		if (collider == GameMaster.player.GetComponent<Collider>())
		{
			onRange = false;
		}
	}


}
