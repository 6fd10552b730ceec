/*
 * Lets a player who holds song 1 and stands in the trigger press activate to start playing and
 * press it again to stop. While listening, a song key the player has runs the matching action's
 * CutsceneTrigger with controls locked; an unset action does nothing. Entering or leaving the
 * trigger switches the statue and clears listening.
 */
using UnityEngine;

public class SongListener : MonoBehaviour {

	public GameObject songOneAction;
	public GameObject songTwoAction;
	public GameObject songThreeAction;

	bool isListening;
	bool isOnRange;

	public BirdStatueAnimation songStatue;

	void Update()
	{
		if(InputMaster.DownKeyActivate 
		&& GameMaster.HasSong(1)
		&& isOnRange
		&& PlayerMovement.controlsEnabled)
		{
			// Stopping needs both the flag and the PLAYING_SONG state; otherwise a press while
			// STANDING starts listening.
			if(isListening && GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.PLAYING_SONG)
			{
				GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.PLAYING_SONG_END);
				isListening = false;
			}
			else if(GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.STANDING)
			{
				GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.PLAYING_SONG);
				isListening = true;
			}
		}

		if(isListening)
		{
			// Handles one song key per frame, with song 1 taking priority over songs 2 and 3.
			if(InputMaster.DownKeySong1 && GameMaster.HasSong(1) && PlayerMovement.controlsEnabled)
			{
				RespondSong1();
			}
			else if(InputMaster.DownKeySong2 && GameMaster.HasSong(2) && PlayerMovement.controlsEnabled)
			{
				RespondSong2();
			}
			else if(InputMaster.DownKeySong3 && GameMaster.HasSong(3) && PlayerMovement.controlsEnabled)
			{
				RespondSong3();
			}
		}
	}

	void RespondSong1()
	{
		if(songOneAction != null)
		{
			GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.CONTROL_LOCKED);
			songOneAction.GetComponent<CutsceneTrigger>().Run();
		}
	}

	void RespondSong2()
	{
		if(songTwoAction != null)
		{
			GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.CONTROL_LOCKED);
			songTwoAction.GetComponent<CutsceneTrigger>().Run();
		}
	}

	void RespondSong3()
	{
		if(songThreeAction != null)
		{
			GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.CONTROL_LOCKED);
			songThreeAction.GetComponent<CutsceneTrigger>().Run();
		}
	}

	void OnTriggerEnter(Collider collider)
	{
		if(collider == GameMaster.player.GetComponent<Collider>() && GameMaster.HasSong(1))
		{
			songStatue.SetState(true);
			isListening = false;
			isOnRange = true;
		}
	}

	void OnTriggerExit(Collider collider)
	{
		// isOnRange keeps a player who entered without song 1 from switching the statue off.
		if(collider == GameMaster.player.GetComponent<Collider>() && isOnRange)
		{
			songStatue.SetState(false);
			isListening = false;
			isOnRange = false;
		}
	}
}
