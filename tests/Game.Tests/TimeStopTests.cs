/*
 * Checks that TimeStopActivate.Activate freezes every TimeStopObject and the level's AnimateSand.
 * A second Activate resumes them only after the hero has left the ForestWaterfallTrigger. The rock
 * carries every component a stop changes, so one object shows the collider becoming a trigger, the
 * body going kinematic, particles pausing, audio muting, the named animation's speed and the light
 * flicker holding still. A second TimeStopObject with an empty animation name shares the level.
 */
using UnityEngine;
using Xunit;

public class TimeStopTests : PuzzleScene
{
    [Fact]
    public void J27_TimeStopPausesEveryTimeStopObjectAndResumesIt()
    {
        Boot();
        TimeStopActivate source = null;
        GameObject rock = null;
        AnimateSand sand = null;
        LoadLevel(() =>
        {
            HeroAt(0f);
            Box("Floor", -10f, -1f, 10f, 0f);
            Trigger<ForestWaterfallTrigger>(2f, 0f, 4f, 2f);
            source = new GameObject("TimeStop").AddComponent<TimeStopActivate>();
            rock = new GameObject("Rock", typeof(BoxCollider), typeof(ParticleSystem), typeof(Animation), typeof(AudioSource), typeof(Light));
            rock.transform.position = new Vector3(20f, 5f, 0f);
            // Gravity is off, so the rock stays in the air until the resume, after which its
            // vertical velocity is asserted below zero.
            rock.AddComponent<Rigidbody>().useGravity = false;
            LightFlicker flicker = rock.AddComponent<LightFlicker>();
            // High intensity and speed make the flicker change the light within the 1.1 s checked
            // after the resume.
            flicker.maxIntensity = flicker.variationSpeed = 5f;
            rock.AddComponent<TimeStopObject>().animationName = "roll";
            new GameObject("Stone").AddComponent<TimeStopObject>().animationName = "";
            sand = Box("Sand", 30f, 0f, 32f, 1f).AddComponent<AnimateSand>();
            sand.gameObject.AddComponent<Renderer>();
        });
        Host.RunSeconds(0.5f);
        Light light = rock.GetComponent<Light>();

        source.Activate();
        Assert.True(TimeStopObject.isPaused);
        Assert.True(rock.GetComponent<Collider>().isTrigger && rock.GetComponent<Rigidbody>().isKinematic);
        Assert.True(rock.GetComponent<ParticleSystem>().isPaused && rock.GetComponent<AudioSource>().mute);
        Assert.Equal(0f, rock.GetComponent<Animation>()["roll"].speed);
        // The intensity is captured while paused and must be unchanged 1.1 s later.
        float intensity = light.intensity;
        Host.RunSeconds(1.1f);
        Assert.Equal(intensity, light.intensity);
        // The sand's scroll rate is 0 while paused and 0.1 after the resume, and its collider
        // turns into a trigger only on the resume.
        Assert.Equal(0f, sand.uvAnimationRate.y);
        Assert.False(sand.GetComponent<Collider>().isTrigger);

        // In the waterfall the stop cannot be undone; Activate waits until the hero is out of it.
        WalkTo(3f);
        source.Activate();
        Host.RunSeconds(1.5f);
        // 1.5 s after the second Activate inside the waterfall the stop still holds; walking out
        // to x 6 releases it.
        Assert.True(TimeStopObject.isPaused);
        WalkTo(6f);
        Host.RunSeconds(1f);
        Assert.False(TimeStopObject.isPaused);
        Assert.False(rock.GetComponent<Collider>().isTrigger || rock.GetComponent<Rigidbody>().isKinematic);
        Assert.True(rock.GetComponent<Rigidbody>().velocity.y < 0f);
        Assert.True(rock.GetComponent<ParticleSystem>().isPlaying && !rock.GetComponent<AudioSource>().mute);
        Assert.Equal(1f, rock.GetComponent<Animation>()["roll"].speed);
        Host.RunSeconds(1.1f);
        Assert.NotEqual(intensity, light.intensity);
        Assert.Equal(0.1f, sand.uvAnimationRate.y, 4);
        Assert.True(sand.GetComponent<Collider>().isTrigger);
    }
}
