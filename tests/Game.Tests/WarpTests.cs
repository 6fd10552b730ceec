using UnityEngine;
using Xunit;

public class WarpTests : Level
{
    /// <summary>The fade's colour as drawn this frame, or clear when nothing is drawn.</summary>
    static Color Fade() { return Host.drawn.Count > 0 ? Host.drawn[0].Value : Color.clear; }

    [Fact]
    public void J24_QuicksandSinksTheHeroAndSandDeathRespawnsItBehindAFade()
    {
        Boot();
        PlayerMovement hero = null;
        LoadLevel(() =>
        {
            hero = HeroAt(0f);
            Box("Floor", -10f, -1f, 2f, 0f);
            Trigger<DesertSandSinkEvent>(2f, -4f, 8f, 0f);
            GameObject respawn = new GameObject("Respawn");
            respawn.transform.position = new Vector3(-5f, 1f, 0f);
            Trigger<DesertSandDeath>(2f, -4f, 8f, -0.4f).targetLocations = new[] { respawn };
        });

        Host.Press(KeyCode.RightArrow);
        for (int i = 0; i < 120 && hero.playerState != PlayerMovement.PlayerState.SINKING; i++) Host.Frame();
        Host.Release(KeyCode.RightArrow);
        Assert.Equal(PlayerMovement.PlayerState.SINKING, hero.playerState);
        Assert.Equal(hero.fullSpeed / 8f, hero.speed);
        float y = hero.transform.position.y;
        Host.RunSeconds(1f);
        Assert.InRange(y - hero.transform.position.y, 0.15f, 0.17f);

        // The sand death below fades to black, moves the hero to the respawn point, then fades back.
        for (int i = 0; i < 300 && hero.transform.position.y > 0.6f; i++) Host.Frame();
        Host.RunSeconds(1f);
        Assert.Equal(Color.black, Fade());
        Assert.True(hero.transform.position.x > 2f);
        Host.RunSeconds(0.6f);
        Assert.Equal(new Vector3(-5f, 1f, 0f), hero.transform.position);
        Assert.Equal(PlayerMovement.PlayerState.STANDING, hero.playerState);
        Assert.Equal(hero.fullSpeed, hero.speed);
        Host.RunSeconds(1.5f);
        Assert.Equal(Color.clear, Fade());
    }

    [Fact]
    public void J25_DoorAndTouchWarpsMoveTheHeroBehindAFade()
    {
        Boot();
        PlayerMovement hero = null;
        Color dusk = new Color(0.5f, 0.3f, 0.3f, 1f);
        LoadLevel(() =>
        {
            hero = HeroAt(2.5f);
            Box("Floor", -10f, -1f, 50f, 0f);
            WarpPlayer door = Trigger<WarpPlayer>(2f, 0f, 3f, 2f);
            door.warpDestination = new GameObject("Behind the door");
            door.warpDestination.transform.position = new Vector3(20f, 1f, 0f);
            door.newAmbientColor = dusk;
            TouchWarpTrigger touch = Trigger<TouchWarpTrigger>(22f, 0f, 23f, 2f);
            touch.warpDestination = new GameObject("Far side");
            touch.warpDestination.transform.position = new Vector3(40f, 1f, 0f);
            touch.color = Color.black;
            // Logs fall and come to rest in another door, a mountain warp and another touch warp.
            GameObject nowhere = new GameObject("Nowhere");
            nowhere.transform.position = new Vector3(-8f, 1f, 0f);
            Trigger<WarpPlayer>(30f, 0f, 31f, 2f).warpDestination = nowhere;
            Trigger<MountainDesertWarp>(32f, 0f, 33f, 2f).warpDestination = nowhere;
            Trigger<TouchWarpTrigger>(34f, 0f, 35f, 2f).warpDestination = nowhere;
            foreach (float x in new[] { 30.5f, 32.5f, 34.5f }) Box("Log", x - 0.2f, 3f, x + 0.2f, 3.4f).AddComponent<Rigidbody>();
        });
        Host.RunSeconds(2f);
        // None of them moves the hero.
        Assert.Equal(new Vector3(2.5f, 1f, 0f), hero.transform.position);

        // Up at the door: a white fade, and behind it the hero and the light change.
        Host.Press(KeyCode.UpArrow);
        Host.RunSeconds(0.4f);
        Host.Release(KeyCode.UpArrow);
        Assert.False(PlayerMovement.controlsEnabled);
        Assert.True(Fade().a > 0.5f && Fade().r == 1f);
        Assert.Equal(2.5f, hero.transform.position.x);
        Host.RunSeconds(0.2f);
        Assert.True(Fade().a > 0.5f);
        Assert.Equal(new Vector3(20f, 1f, 0f), hero.transform.position);
        Assert.Equal(dusk, RenderSettings.ambientLight);
        Host.RunSeconds(0.5f);
        Assert.Equal(Color.clear, Fade());
        Assert.True(PlayerMovement.controlsEnabled);

        // Up away from the doors: the log in the other door warps nobody.
        Host.Press(KeyCode.UpArrow);
        Host.RunSeconds(0.4f);
        Host.Release(KeyCode.UpArrow);
        Assert.True(PlayerMovement.controlsEnabled);
        Assert.Equal(new Vector3(20f, 1f, 0f), hero.transform.position);

        // Walking into the touch warp: the hero walks on through a black fade and comes out at its far side.
        Host.Press(KeyCode.RightArrow);
        for (int i = 0; i < 120 && Fade().a == 0f; i++) Host.Frame();
        Host.Release(KeyCode.RightArrow);
        Assert.False(PlayerMovement.controlsEnabled);
        Host.RunSeconds(1.6f);
        Assert.Equal(Color.clear, Fade());
        Assert.Equal(PlayerMovement.PlayerState.STANDING, hero.playerState);
        Assert.InRange(hero.transform.position.x, 40f, 44f);
    }
}
