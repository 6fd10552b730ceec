/*
 * Plays songs at a bird statue. Entering the SongListener trigger opens the statue, Activate
 * enters the song-playing state, and a song the player has been given runs that song's cutscene.
 * Songs 1 and 2 are given after LoadLevel, so E leaves the song3 cutscene unrun while W starts the
 * song-two cutscene. A TutorialSongListener created after the level shows the same flow for the Q
 * button.
 */
using UnityEngine;
using Xunit;
using State = PlayerMovement.PlayerState;

public class SongTests : PuzzleScene
{
    [Fact]
    public void J13_AtTheStatueActivatePlaysAndAKnownSongRunsItsCutscene()
    {
        Boot();
        PlayerMovement hero = null;
        BirdStatueAnimation statue = null;
        LoadLevel(() =>
        {
            hero = HeroAt(0f);
            Box("Floor", -10f, -1f, 10f, 0f);
            statue = new GameObject("Statue", typeof(Animation), typeof(AudioSource)).AddComponent<BirdStatueAnimation>();
            statue.birdOpen = new AudioClip();
            statue.birdClose = new AudioClip();
            SongListener listener = Trigger<SongListener>(2f, 0f, 4f, 2f);
            listener.songStatue = statue;
            listener.songOneAction = Cutscene("song1").gameObject;
            // This script activates the Statue, waits 0.5 s and sets the player back to Standing,
            // so controls are off while it runs and the statue's cry animation is enabled.
            listener.songTwoAction = Cutscene("song2", "ACTION_OBJECT_ACTIVATE Statue\nACTION_WAIT 0.5\nACTION_PLAYER_SET_STATE Standing").gameObject;
            listener.songThreeAction = Cutscene("song3").gameObject;
        });
        GameMaster.GiveSong(1);
        GameMaster.GiveSong(2);
        AnimationState open = statue.GetComponent<Animation>()["passaro_metal_open"];
        AudioSource sound = statue.GetComponent<AudioSource>();

        WalkTo(3f);
        Host.RunSeconds(0.5f);
        // A speed of 1 plays the opening forward; after the hero leaves, a speed of -1 plays it
        // backward with the birdClose clip.
        Assert.Equal(1f, open.speed);
        Assert.Same(statue.birdOpen, sound.clip);
        Tap(KeyCode.Space);
        Assert.Equal(State.PLAYING_SONG, hero.playerState);
        Tap(KeyCode.Space);
        // A second Space ends the song, and the hero returns to STANDING within two seconds.
        Assert.Equal(State.PLAYING_SONG_END, hero.playerState);
        Host.RunSeconds(2f);
        Assert.Equal(State.STANDING, hero.playerState);

        Tap(KeyCode.Space, KeyCode.E);
        Assert.False(Ran("song3"));
        Assert.True(PlayerMovement.controlsEnabled);
        Tap(KeyCode.W);
        Assert.False(PlayerMovement.controlsEnabled);
        Assert.True(statue.GetComponent<Animation>()["passaro_metal_cry"].enabled);

        // Leaving closes the statue once its cry is over.
        Host.RunSeconds(0.5f);
        WalkTo(6f);
        Host.RunSeconds(1f);
        // One second after leaving, the statue is still open; it closes only after a further 4.5
        // s, once the cry is over.
        Assert.Equal(1f, open.speed);
        Host.RunSeconds(4.5f);
        Assert.Equal(-1f, open.speed);
        Assert.Same(statue.birdClose, sound.clip);

        // The tutorial's listener answers the legacy PlaySong1 button.
        TutorialSongListener tutorial = new GameObject("Tutorial").AddComponent<TutorialSongListener>();
        tutorial.songOneAction = Cutscene("tutorial").gameObject;
        tutorial.Activate();
        Assert.Equal(State.PLAYING_SONG, hero.playerState);
        Tap(KeyCode.Q);
        Assert.True(Ran("tutorial"));
    }
}
