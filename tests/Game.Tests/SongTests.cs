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
        SongListener listener = null;
        BirdStatueAnimation statue = null;
        LoadLevel(() =>
        {
            hero = Hero();
            hero.gravity = 0f;
            statue = new GameObject("Statue", typeof(Animation), typeof(AudioSource)).AddComponent<BirdStatueAnimation>();
            statue.birdOpen = new AudioClip();
            statue.birdClose = new AudioClip();
            GameObject place = new GameObject("SongListener");
            place.AddComponent<BoxCollider>().isTrigger = true;
            listener = place.AddComponent<SongListener>();
            listener.songStatue = statue;
            listener.songOneAction = Cutscene("song1").gameObject;
            listener.songTwoAction = Cutscene("song2").gameObject;
            listener.songThreeAction = Cutscene("song3").gameObject;
        });
        GameMaster.GiveSong(1);
        GameMaster.GiveSong(2);
        AnimationState open = statue.GetComponent<Animation>()["passaro_metal_open"];
        AudioSource sound = statue.GetComponent<AudioSource>();

        Enter(listener);
        Host.Frame();
        Assert.Equal(1f, open.speed);
        Assert.Same(statue.birdOpen, sound.clip);
        Tap(KeyCode.Space);
        Assert.Equal(State.PLAYING_SONG, hero.playerState);
        Tap(KeyCode.Space);
        Assert.Equal(State.PLAYING_SONG_END, hero.playerState);
        Host.RunSeconds(2f);
        Assert.Equal(State.STANDING, hero.playerState);

        Tap(KeyCode.Space, KeyCode.E);
        Assert.False(Ran("song3"));
        Assert.True(PlayerMovement.controlsEnabled);
        Tap(KeyCode.W);
        Assert.True(Ran("song2"));
        Assert.False(PlayerMovement.controlsEnabled);

        Enter(listener, "OnTriggerExit");
        Host.RunSeconds(1f);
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
