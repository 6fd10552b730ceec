/*
 * Checks MusicBehaviour and AudioVolumeControl. A layer plays silently until Activate fades it in,
 * and after eventFadeInterval without an event it dips to eventVolumeMin. ResetEventTimer restores
 * it, and a second Activate fades it out. FadeTo moves a volume linearly, and a later fade
 * replaces an earlier one.
 */
using UnityEngine;
using Xunit;

public class MusicTests : Scene
{
    [Fact]
    public void J30_MusicLayersFadeOnActivateAndFadeToReachesItsVolume()
    {
        Boot();
        MusicBehaviour layer = null;
        AudioVolumeControl ambience = null;
        LoadLevel(() =>
        {
            GameObject music = new GameObject("MusicLayer");
            music.AddComponent<AudioSource>().clip = new AudioClip();
            layer = music.AddComponent<MusicBehaviour>();
            layer.eventFadeInterval = 3f;
            layer.eventFadeOutTime = 1f;
            layer.eventVolumeMin = 0.5f;
            GameObject sound = new GameObject("Ambience");
            sound.AddComponent<AudioSource>();
            ambience = sound.AddComponent<AudioVolumeControl>();
        });
        AudioSource layerSource = layer.GetComponent<AudioSource>();
        Host.Frame();
        Assert.True(layerSource.isPlaying);
        // The layer starts playing at volume 0, so it can be faded in without a restart.
        Assert.Equal(0f, layerSource.volume, 4);

        layer.Activate();
        Host.RunSeconds(0.5f);
        // Half a second into the fade-in the volume is about half of 1.
        Assert.InRange(layerSource.volume, 0.4f, 0.6f);
        Host.RunSeconds(0.6f);
        Assert.Equal(1f, layerSource.volume, 4);
        // No event for longer than the interval: the layer fades to its event minimum; an event brings it back.
        Host.RunSeconds(3f);
        // After 3 s without an event, eventFadeInterval has run out and the layer sits at
        // eventVolumeMin 0.5.
        Assert.Equal(0.5f, layerSource.volume, 4);
        layer.ResetEventTimer();
        Host.RunSeconds(1.1f);
        Assert.Equal(1f, layerSource.volume, 4);
        // A second Activate turns the layer off, fading it to 0.
        layer.Activate();
        Host.RunSeconds(1.1f);
        Assert.Equal(0f, layerSource.volume, 4);

        AudioSource ambienceSource = ambience.GetComponent<AudioSource>();
        ambience.FadeTo(0.2f, 1f);
        Host.RunSeconds(0.5f);
        // From the source's starting volume of 1 down to 0.2 over 1 s, the midpoint is 1 - 0.8 / 2
        // = 0.6.
        Assert.InRange(ambienceSource.volume, 0.5f, 0.7f);
        Host.RunSeconds(0.6f);
        Assert.Equal(0.2f, ambienceSource.volume, 4);
        // A newer fade takes over from an older one.
        ambience.FadeTo(1f, 2f);
        Host.RunSeconds(0.2f);
        ambience.FadeTo(0f, 0.5f);
        // The first fade would have ended at 1 after 2 s. The final 0 shows the 0.5 s fade started
        // later replaced it.
        Host.RunSeconds(2f);
        Assert.Equal(0f, ambienceSource.volume, 4);
    }
}
