/*
 * Activate puts the player in PLAYING_SONG and starts listening. A PlaySong1 press then runs the
 * CutsceneTrigger on songOneAction and stops listening.
 */
using UnityEngine;

public class TutorialSongListener : Activable
{
    public GameObject songOneAction; 

    bool isListening = false;

    public override void Activate()
    {
        GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.PLAYING_SONG);
        isListening = true;
    }

    void Update()
    {
        if (isListening && Input.GetButtonDown("PlaySong1")) {
            RespondSong1();
        }
    }

    void RespondSong1()
    {
        // With no songOneAction set, listening continues and further presses do nothing.
        if (songOneAction != null) {
            songOneAction.GetComponent<CutsceneTrigger>().Run();
            isListening = false;
        }
    }
}
