/*
 * Checks how the hero's Animator follows PlayerMovement: a random idle after standing still, the
 * falling flags and vertical speed, and the song-ready flag clearing the fall. It also checks the
 * timed PlaySpecialAnimation sequence, and that an unknown animation name is only logged.
 */
using UnityEngine;
using Xunit;

public class HeroTests : Scene
{
    [Fact]
    public void J05_AnimatorFollowsTheHeroAndPlaysSpecialAnimations()
    {
        Boot();
        PlayerMovement hero = null;
        // Gravity 0 keeps the hero idle in mid-air, so the idle timer can run without a fall.
        LoadLevel(() => { hero = Hero(); hero.gravity = 0f; });
        Animator animator = hero.GetComponentInChildren<Animator>();

        // Standing still, the hero plays a random idle animation when its time comes.
        Host.RunSeconds(5.05f);
        Assert.Equal(1, animator.GetInteger("PlayRandomAnimation"));

        // With nothing under it, the hero falls.
        hero.gravity = 20f;
        // With gravity 20, half a second is enough to enter FALLING and pass -4 in YVelocity.
        Host.RunSeconds(0.5f);
        Assert.Equal(PlayerMovement.PlayerState.FALLING, hero.playerState);
        Assert.True(animator.GetBool("Falling"));
        Assert.True(animator.GetFloat("YVelocity") < -4f);

        hero.SetState(PlayerMovement.PlayerState.PLAYING_SONG);
        Host.Frame();
        Assert.True(animator.GetBool("PlayingSongReady"));
        Assert.False(animator.GetBool("Falling"));

        GameMaster.playerAnimations.Animate("Looking", 1f);
        // "Looking" sets PlaySpecialAnimation to 12 at once. It returns to 0 within 0.2 s, turns
        // -1 near the end of the 1 s duration, and is 0 again shortly after.
        Assert.Equal(12, animator.GetInteger("PlaySpecialAnimation"));
        Host.RunSeconds(0.2f);
        Assert.Equal(0, animator.GetInteger("PlaySpecialAnimation"));
        Host.RunSeconds(0.95f);
        Assert.Equal(-1, animator.GetInteger("PlaySpecialAnimation"));
        Host.RunSeconds(0.25f);
        Assert.Equal(0, animator.GetInteger("PlaySpecialAnimation"));

        GameMaster.playerAnimations.Animate("Dancing", 1f);
        Assert.Contains("Error: Animation Dancing isn't supported or implemented.", log);
    }
}
