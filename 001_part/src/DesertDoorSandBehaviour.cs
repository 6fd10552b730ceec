/*
 * Awake points all three buttons back at this door so that their activations call Notify; the
 * third Notify runs the cutscene and deactivates this object.
 */
using UnityEngine;

/// <summary>
/// Functionality for the sand covered door at the desert.
/// </summary>
public class DesertDoorSandBehaviour : MonoBehaviour {
	[Tooltip("The cutscene to play when the puzzle is completed.")]
	public CutsceneTrigger cutscene;

	public DesertButtonBehaviour button1;
	public DesertButtonBehaviour button2;
	public DesertButtonBehaviour button3;
	private int buttonOK;

	void Awake(){
		button1.door = this;
		button2.door = this;
		button3.door = this;
	}

	public void Notify(){
		// Counts calls, not distinct buttons.
		buttonOK += 1;
		if (buttonOK == 3) {
			cutscene.Run();
			gameObject.SetActive(false);
		}
	}
}
