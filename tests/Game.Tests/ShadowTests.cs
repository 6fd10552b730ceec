/*
 * Exercises the shadow pursuit. A ShadowEventMaster trigger raises ShadowEventMaster.state while
 * the hero is not hidden, a ShadowEventHiding trigger lets it fall back, and reaching the death
 * threshold kills the hero and respawns them. The level is built by a stored delegate, so the same
 * level can be loaded a second time to check that the static state starts clean. Each state shows
 * at once in the particle objects, the music sources and CameraControl.shakeIntensity, and the
 * assertions read all three together.
 */
using UnityEngine;
using Xunit;
using Shadow = ShadowEventMaster.ShadowState;

public class ShadowTests : PuzzleScene
{
    [Fact]
    public void J26_ShadowsRiseWhileUnhiddenFallWhileHiddenAndDeathRespawns()
    {
        Boot();
        PlayerMovement hero = null;
        ShadowEventParticles shadow = null;
        ShadowEventMaster master = null;
        // The delegate is kept so that it can be loaded again below; it reassigns hero, shadow and
        // master, so later uses of master refer to the second level's trigger.
        System.Action build = () =>
        {
            hero = HeroAt(0f);
            Box("Floor", -10f, -1f, 20f, 0f);
            shadow = new GameObject("Shadows").AddComponent<ShadowEventParticles>();
            shadow.death = new GameObject("Death");
            shadow.particles1 = new GameObject("P1", typeof(ParticleSystem));
            shadow.particles2 = new GameObject("P2");
            shadow.particles3 = new GameObject("P3", typeof(ParticleSystem));
            shadow.particles4 = new GameObject("P4", typeof(ParticleSystem));
            shadow.particles5 = new GameObject("P5", typeof(ParticleSystem));
            shadow.particles6 = new GameObject("P6");
            shadow.musicLow = new GameObject("Low").AddComponent<AudioSource>();
            shadow.musicMedium = new GameObject("Medium").AddComponent<AudioSource>();
            shadow.musicHigh = new GameObject("High").AddComponent<AudioSource>();
            // Each music source gets a clip, so its isPlaying can report true.
            foreach (AudioSource music in new[] { shadow.musicLow, shadow.musicMedium, shadow.musicHigh }) music.clip = new AudioClip();
            // The trigger spans x 2 to 3, so WalkTo(2.5) stands inside it.
            master = Trigger<ShadowEventMaster>(2f, 0f, 3f, 2f);
            master.shadowTreshholdLow = 1f;
            master.shadowTreshholdMedium = 2f;
            master.shadowTreshholdHigh = 3f;
            // These thresholds are reached over seconds of exposure: 1.1 s passes 1 and gives LOW,
            // 1.1 + 2 = 3.1 s passes 3 and gives HIGH, and 6.1 s away from hiding passes 6 and
            // gives DYING.
            master.shadowTreshholdDeath = 6f;
            // 0.6 s inside the hiding trigger passes this 0.5 s and brings the state to NONE.
            master.hideRecoverTime = 0.5f;
            master.respawnPosition = new GameObject("Respawn");
            // The respawn point's x of -5 is the hero position asserted after death.
            master.respawnPosition.transform.position = new Vector3(-5f, 1f, 0f);
            master.shadowEventParticles = shadow;
            // The hiding trigger spans x 4 to 6, so WalkTo(5) hides and WalkTo(8) stands outside
            // both triggers.
            Trigger<ShadowEventHiding>(4f, 0f, 6f, 2f);
        };
        LoadLevel(build);
        CameraControl cam = GameMaster.mainCamera.GetComponent<CameraControl>();

        WalkTo(2.5f);
        Host.RunSeconds(1.1f);
        Assert.Equal(Shadow.LOW, ShadowEventMaster.state);
        Assert.True(shadow.particles1.activeSelf && shadow.musicLow.isPlaying);
        Assert.Equal(0.015f, cam.shakeIntensity);
        Host.RunSeconds(2f);
        Assert.Equal(Shadow.HIGH, ShadowEventMaster.state);
        Assert.True(shadow.particles6.activeSelf && shadow.musicHigh.isPlaying);
        Assert.Equal(0.1f, cam.shakeIntensity);

        // Hidden for longer than the recover time, the shadows fall back level by level.
        WalkTo(5f);
        Host.RunSeconds(0.6f);
        Assert.Equal(Shadow.NONE, ShadowEventMaster.state);
        Assert.False(shadow.particles1.activeSelf || shadow.musicLow.isPlaying);
        Assert.Equal(0f, cam.shakeIntensity);

        WalkTo(8f);
        Host.RunSeconds(6.1f);
        Assert.Equal(Shadow.DYING, ShadowEventMaster.state);
        // Controls stay off while DYING and return after the respawn.
        Assert.False(PlayerMovement.controlsEnabled);
        Assert.True(shadow.death.activeSelf);
        Host.RunSeconds(2f);
        Assert.Equal(Shadow.NONE, ShadowEventMaster.state);
        Assert.Equal(-5f, hero.transform.position.x);
        Assert.True(PlayerMovement.controlsEnabled);

        // A level loaded again starts with no pursuit, and its trigger starts one.
        LoadLevel(build);
        WalkTo(2.5f);
        Host.RunSeconds(1.1f);
        Assert.Equal(Shadow.LOW, ShadowEventMaster.state);

        // Pursuit switched off by a cutscene takes the shadows, their music and the shake with it.
        master.Activate();
        // One frame is enough for Activate to clear the state, the effects and the shake.
        Host.Frame();
        Assert.Equal(Shadow.NONE, ShadowEventMaster.state);
        Assert.False(shadow.particles1.activeSelf || shadow.musicLow.isPlaying);
        Assert.Equal(0f, GameMaster.mainCamera.GetComponent<CameraControl>().shakeIntensity);
    }
}
