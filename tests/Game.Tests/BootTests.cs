/*
 * Checks start-up and level loading. Boot applies the settings stored in PlayerPrefs, and a
 * reloaded title scene keeps a single GameMaster and InputManager. A timed level load fades the
 * audio and a full-screen overlay out and back in. Keyboard input sets InputMaster's pressed and
 * held flags. Each test writes PlayerPrefs before calling Boot, since Boot is where those values
 * are read.
 */
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests : Scene
{
    [Fact]
    public void J01_BootAppliesSavedSettingsAndKeepsOneGameMaster()
    {
        // Volume is stored in tenths: 7 becomes an AudioListener volume of 0.7.
        PlayerPrefs.SetInt("MasterVolume", 7);
        PlayerPrefs.SetInt("ResolutionWidth", 1280);
        PlayerPrefs.SetInt("ResolutionHeight", 720);
        // As the asserts below expect, shadows 0 gives a shadow distance of 0, font 1 selects the
        // simple font, and blur 0 turns camera blur off.
        PlayerPrefs.SetInt("shadows", 0);
        PlayerPrefs.SetInt("vibrate", 1);
        PlayerPrefs.SetInt("font", 1);
        PlayerPrefs.SetInt("blur", 0);
        Boot();
        Assert.Equal(0.7f, AudioListener.volume, 4);
        Assert.Equal(1280, Screen.currentResolution.width);
        Assert.Equal(0f, QualitySettings.shadowDistance);
        Assert.True(InputMaster.vibrateIsOn);
        Assert.Same(TitleScene.simpleFont, GameMaster.GetFont());
        Assert.Same(TitleScene.simpleFont, Mesh("TitleMenu/MainGroup/Start").font);
        Assert.False(CameraControl.blurEnabled);

        // Reloading the title scene brings in a second copy of the boot objects. One frame later,
        // only one of each must remain.
        Host.LoadScene(TitleScene.name);
        Host.RunFrames(1);
        Assert.Single(Object.FindObjectsOfType<GameMaster>());
        Assert.Single(Object.FindObjectsOfType<InputManager>());
        GameMaster.textDisplay.DisplayText("m_yes", 0.5f, 0.5f, 1f);
        // After 0.6 seconds, the shown text is expected at full alpha.
        Host.RunSeconds(0.6f);
        Assert.Equal(1f, Mesh("GameMaster/ScreenText").color.a);
        // The font chosen after the reload reaches the kept GameMaster's own text.
        Host.RunSeconds(1.4f);
        Tap(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
        Host.RunSeconds(1f);
        Tap(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.LeftArrow);
        Assert.Same(TitleScene.defaultFont, Mesh("GameMaster/ScreenText").font);
    }

    [Fact]
    public void J02_LoadLevelFadesOutLoadsAndFadesIn()
    {
        PlayerPrefs.SetInt("ResolutionWidth", 2560);
        PlayerPrefs.SetInt("ResolutionHeight", 1440);
        Boot();
        Host.RunSeconds(2f);
        // With a one-second fade, both the volume and the overlay's alpha are expected near 0.5
        // half a second in.
        GameMaster.LoadLevel("level1", Color.black, 1f, 1f, true);
        Host.RunSeconds(0.5f);
        Assert.Equal(GameMaster.GameState.LOADING, GameMaster.gameState);
        Assert.InRange(AudioListener.volume, 0.4f, 0.6f);
        Assert.InRange(Host.drawn[0].Value.a, 0.4f, 0.6f);
        // The overlay covers the whole 2560x1440 screen.
        Assert.True(Host.drawn[0].Key.width >= 2560 && Host.drawn[0].Key.height >= 1440);
        // At 1.1 seconds the fade-out is over. level1 is running, with the title objects gone but
        // GameMaster kept.
        Host.RunSeconds(0.6f);
        Assert.Equal("level1", SceneManager.GetActiveScene().name);
        Assert.Null(Object.FindObjectOfType<TitleMenuControls>());
        Assert.NotNull(Object.FindObjectOfType<GameMaster>());
        Assert.Equal(GameMaster.GameState.RUNNING, GameMaster.gameState);
        // One more second completes the fade-in: the volume is back at 1 and nothing is drawn.
        Host.RunSeconds(1f);
        Assert.Equal(1f, AudioListener.volume);
        Assert.Empty(Host.drawn);

        // The switch to level2 is expected between 0.4 and 0.6 seconds after the call, around the
        // 0.5 given.
        GameMaster.LoadLevelAsync("level2", 0.5f);
        Host.RunSeconds(0.4f);
        Assert.Equal("level1", SceneManager.GetActiveScene().name);
        Host.RunSeconds(0.2f);
        Assert.Equal("level2", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void J03_KeyboardReachesInputMasterFlags()
    {
        Boot();
        // Starting from GENERIC shows that a key press switches the controller type to KEYBOARD
        // and logs the change.
        InputMaster.ctrlType = InputMaster.CtrlType.GENERIC;
        Host.Press(KeyCode.DownArrow);
        Host.Frame();
        Assert.True(InputMaster.DownKeyDown && InputMaster.HoldKeyDown);
        Assert.Equal(InputMaster.CtrlType.KEYBOARD, InputMaster.ctrlType);
        Assert.Contains("keyboard active", log);
        // DownKeyDown lasts a single frame, while HoldKeyDown stays true for as long as the key is
        // held.
        Host.Frame();
        Assert.False(InputMaster.DownKeyDown);
        Assert.True(InputMaster.HoldKeyDown);
        Host.Release(KeyCode.DownArrow);
        Host.Frame();
        Assert.False(InputMaster.HoldKeyDown);
    }
}
