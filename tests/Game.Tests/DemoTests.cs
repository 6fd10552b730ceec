/*
 * Drives a DemoCaves component through a demo scene. A click starts the character's push, and the
 * push's end brings a camera shake with a dust burst. Once timeToNextScene runs out, the game
 * enters LOADING while the ambience fades, and the next scene arrives shortly after. A second,
 * barely configured cave checks that shaking still happens.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class DemoTests : Scene
{
    [Fact]
    public void J32_DemoSceneGoesToTheNextAfterItsTimeAndFadesItsAudio()
    {
        Boot();
        // The LoadLevel builder assigns demo, so it only refers to a component once the level has
        // loaded.
        DemoCaves demo = null;
        LoadLevel(() =>
        {
            demo = new GameObject("Demo").AddComponent<DemoCaves>();
            demo.timeToNextScene = 3f;
            demo.nextScene = "demoForest";
            demo.audios = new[] { new GameObject("Ambience").AddComponent<AudioSource>() };
            demo.character = new GameObject("Character").AddComponent<Animator>();
            demo.cameraControl = new GameObject("Main Camera").AddComponent<CameraControl>();
            demo.particles = new GameObject("Dust").AddComponent<ParticleSystem>();
            demo.pushDuration = 1f;
            demo.pushSound = demo.shakeSound = new AudioClip[0];
            // Equal minimum and maximum remove the randomness, so the camera's intensity can be
            // checked as exactly 0.3.
            demo.shakeIntensityMin = demo.shakeIntensityMax = 0.3f;
            demo.shakeDurationMin = demo.shakeDurationMax = 0.5f;
            demo.shakeParticleBurstMin = 5;
            demo.shakeParticleBurstMax = 10;
            demo.shakeCooldownMin = demo.shakeCooldownMax = 1f;
        });

        // A click makes the character push.
        Host.Press(KeyCode.Mouse0);
        Host.Frame();
        Host.Release(KeyCode.Mouse0);
        Assert.True(demo.character.GetBool("Pushing"));
        // pushDuration is 1 s, so 1.1 s is just past the end of the push.
        Host.RunSeconds(1.1f);
        Assert.False(demo.character.GetBool("Pushing"));
        // The cave shakes with a burst of dust.
        Assert.Equal(0.3f, demo.cameraControl.shakeIntensity, 4);
        Assert.InRange(demo.particles.particleCount, 5, 9);

        // About 3.5 s have now passed, beyond the 3 s timeToNextScene. The state is LOADING and
        // the volume is mid-fade, yet the old scene stays active until 0.6 s later.
        Host.RunSeconds(2.4f);
        Assert.Equal(GameMaster.GameState.LOADING, GameMaster.gameState);
        Assert.InRange(demo.audios[0].volume, 0.4f, 0.6f);
        Assert.Equal("level", SceneManager.GetActiveScene().name);
        Host.RunSeconds(0.6f);
        Assert.Equal("demoForest", SceneManager.GetActiveScene().name);

        // A cave with no dust plays its shake sound at the camera and goes on shaking.
        LoadLevel(() =>
        {
            // audios, character and particles are left unassigned here, and a 10 s timeToNextScene
            // keeps the scene from changing during the check.
            demo = new GameObject("Demo").AddComponent<DemoCaves>();
            demo.timeToNextScene = 10f;
            demo.cameraControl = new GameObject("Main Camera").AddComponent<CameraControl>();
            demo.shakeSound = new[] { new AudioClip() };
            demo.shakeIntensityMin = demo.shakeIntensityMax = 0.3f;
            demo.shakeDurationMin = demo.shakeDurationMax = 0.5f;
            demo.shakeCooldownMin = demo.shakeCooldownMax = 1f;
        });
        Host.RunSeconds(2.1f);
        Assert.Equal(0.3f, demo.cameraControl.shakeIntensity, 4);
    }
}
