using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MovementTests : Level
{
    [Fact]
    public void J04_HeroWalksCrouchesClimbsFallsLandsAndTheSongLocksIt()
    {
        Boot();
        PlayerMovement hero = null;
        LoadLevel(() =>
        {
            hero = HeroAt(0f);
            hero.acceleration = 14f;
            Box("Floor", -10f, -1f, 12f, 0f);
            Box("Low ceiling", 3f, 1.5f, 5f, 3f);
            Box("Ledge", 8f, 0f, 12f, 0.6f);
            Box("Lower floor", 12f, -6f, 30f, -5f);
        });

        // Left turns the hero and walks it left, up to its speed and no faster.
        Host.Press(KeyCode.LeftArrow);
        float fastest = 0f;
        for (int i = 0; i < 60; i++) { Host.Frame(); fastest = Mathf.Min(fastest, hero.velocity.x); }
        Host.Release(KeyCode.LeftArrow);
        Assert.InRange(fastest, -3.01f, -2.9f);
        Assert.True(hero.transform.position.x < -1.5f);

        // Right walks back, crouches under the low ceiling, climbs the ledge, walks off its end,
        // falls and lands hard on the lower floor.
        Host.Press(KeyCode.RightArrow);
        List<PlayerMovement.PlayerState> states = new List<PlayerMovement.PlayerState>();
        for (int i = 0; i < 900 && hero.transform.position.x < 16f; i++)
        {
            Host.Frame();
            if (hero.playerState != PlayerMovement.PlayerState.TURNING && (states.Count == 0 || states[states.Count - 1] != hero.playerState)) states.Add(hero.playerState);
            if (hero.playerState == PlayerMovement.PlayerState.CROUCHING) Assert.Equal(1f, hero.controller.height);
        }
        Assert.Equal(new[] { "STANDING", "CROUCHING", "STANDING", "CLIMBING_LEDGE", "STANDING", "FALLING", "LANDING_HARD", "STANDING" },
            states.ConvertAll(s => s.ToString()));
        Assert.Equal(2f, hero.controller.height);
        Assert.InRange(hero.transform.position.y, -4.01f, -3.99f);

        // The song state holds the hero still; its end gives control back after two seconds.
        hero.SetState(PlayerMovement.PlayerState.PLAYING_SONG);
        float x = hero.transform.position.x;
        Host.RunSeconds(1f);
        Assert.InRange(hero.transform.position.x - x, -0.1f, 0.1f);
        hero.SetState("SongEnd");
        Host.RunSeconds(2.5f);
        Assert.Equal(PlayerMovement.PlayerState.STANDING, hero.playerState);
        Assert.True(hero.transform.position.x > x + 0.5f);
    }

    [Fact]
    public void J07_UpClimbsTheLadderAndItsTopLetsGo()
    {
        Boot();
        PlayerMovement hero = null;
        LoadLevel(() =>
        {
            hero = HeroAt(0f);
            Box("Floor", -10f, -1f, 10f, 0f);
            Box("Platform", -1f, 3f, 6f, 4f);
            LadderActivation ladder = Trigger<LadderActivation>(-1f, 0f, 1f, 5.5f);
            ladder.GetComponent<BoxCollider>().size = new Vector3(2f, 5.5f, 8f);
            ladder.zOffset = 3f;
            foreach (float y in new[] { 4f, 0.1f })
            {
                Transform end = new GameObject("End").transform;
                end.parent = ladder.transform;
                end.position = new Vector3(0f, y, 0f);
                Transform grab = new GameObject("Grab").transform;
                grab.parent = end;
                grab.position = new Vector3(0f, y + 0.2f, 0f);
            }
        });

        // A turn made while a cutscene has the hero hiding is over before the climb.
        hero.SetState("Hiding");
        Host.Press(KeyCode.LeftArrow);
        Host.RunSeconds(0.1f);
        Host.Release(KeyCode.LeftArrow);
        Host.RunSeconds(0.5f);
        Assert.Equal(PlayerMovement.PlayerState.HIDING, hero.playerState);
        hero.SetState("Standing");

        Host.Press(KeyCode.UpArrow);
        Host.RunSeconds(0.5f);
        Assert.Equal(PlayerMovement.PlayerState.CLIMBING_LADDER_START, hero.playerState);
        Assert.Equal(new Vector3(0f, 1.3f, 3f), hero.transform.position);

        // The end of the grab clip calls this through its animation event.
        hero.LadderRecover();
        Host.RunSeconds(1f);
        Assert.Equal(PlayerMovement.PlayerState.CLIMBING_LADDER_MID, hero.playerState);
        Assert.InRange(hero.transform.position.y, 2.9f, 3.5f);

        // Past the top the ladder lets go, and the hero stands on the platform.
        Host.RunSeconds(1.5f);
        Assert.Equal(PlayerMovement.PlayerState.STANDING, hero.playerState);
        Assert.Equal(new Vector3(0f, 5f, 0f), hero.transform.position);
    }
}
