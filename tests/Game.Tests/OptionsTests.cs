/*
 * Drives the title screen's options page with arrow keys. It checks that volume, resolution,
 * shadows, vibration, font and language change as rows are edited, and that the resolution is only
 * applied on leaving the page. Every choice is stored and restored after Restart. A second test
 * covers the volume clamp, list wrapping, and a language that resets the font.
 */
using UnityEngine;
using Xunit;

public class OptionsTests : Scene
{
    /// <summary>Boots, waits for the menu to unlock and opens the options page.</summary>
    void OpenOptions()
    {
        Boot();
        // The 2 s wait lets the menu accept input. Down, Down and Return then select the options
        // entry.
        Host.RunSeconds(2f);
        Tap(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
        Host.RunSeconds(1f);
    }

    [Fact]
    public void J17_OptionsAreSetSavedAndAppliedAtTheNextStart()
    {
        OpenOptions();
        // Each Left lowers the volume by one step from 10: three steps give 0.7 and seven bars.
        Tap(KeyCode.LeftArrow, KeyCode.LeftArrow, KeyCode.LeftArrow);
        Assert.Equal(0.7f, AudioListener.volume, 4);
        Assert.Equal("lllllll", Mesh("TitleMenu/OptionsGroup/VolumeValue").text);
        Tap(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.LeftArrow);
        Assert.Equal("1600x900", Mesh("TitleMenu/OptionsGroup/ResolutionValue").text);
        // The chosen resolution is only shown here, and the screen keeps 1920 until the page is
        // left.
        Assert.Equal(1920, Screen.currentResolution.width);
        // The rows below resolution are set in turn: shadows off, then two more rows switched on.
        Tap(KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.RightArrow);
        Assert.Equal(0f, QualitySettings.shadowDistance);
        Assert.True(InputMaster.vibrateIsOn);
        Assert.Same(TitleScene.simpleFont, Mesh("TitleMenu/OptionsGroup/Shadows").font);
        InventoryObject item = new GameObject("Item").AddComponent<InventoryObject>();
        item.gameObject.AddComponent<tk2dSprite>();
        item.inventoryDescription1ID = "m_inventoryempty";
        item.inventoryDescription2ID = item.inventoryDescription3ID = item.inventoryDescription4ID = item.inventoryDescription5ID = "";
        Tap(KeyCode.DownArrow, KeyCode.RightArrow);
        // A language change updates an existing item's description, and the quit dialog's text
        // changes with it.
        Assert.Equal("Nada aqui ainda.", item.inventoryDescription1);
        Assert.Equal("Português", Mesh("TitleMenu/OptionsGroup/LanguageValue").text);
        Assert.Equal("Sombras", Mesh("TitleMenu/OptionsGroup/Shadows").text);
        Assert.Equal("Ligado", Mesh("TitleMenu/OptionsGroup/VibrateValue").text);
        Assert.Equal("Sair do jogo?", Mesh("GameMaster/QuitDialog/Question").text);
        // Return on the entry two rows below language leaves the page, which applies the 1600
        // width.
        Tap(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
        Host.RunSeconds(1f);
        Assert.Equal(1600, Screen.currentResolution.width);

        // After Restart, every option comes back from what was saved.
        Restart();
        Assert.Equal(0.7f, AudioListener.volume, 4);
        Assert.Equal(1600, Screen.currentResolution.width);
        Assert.Equal(0f, QualitySettings.shadowDistance);
        Assert.True(InputMaster.vibrateIsOn);
        Assert.Same(TitleScene.simpleFont, Mesh("TitleMenu/MainGroup/Start").font);
        Assert.Equal("Iniciar", Mesh("TitleMenu/MainGroup/Start").text);
    }

    [Fact]
    public void OptionRules_VolumeClampsResolutionAndLanguageWrapAndLanguage2RefusesTheFont()
    {
        OpenOptions();
        // Right at the top volume of 10 keeps it at 10.
        Tap(KeyCode.RightArrow);
        Assert.Equal(10, GameMaster.gameVolume.gameMasterVolume);
        // Eleven Lefts from 10 stop at 0 rather than going below, and the listener is silenced.
        for (int i = 0; i < 11; i++) Tap(KeyCode.LeftArrow);
        Assert.Equal(0, GameMaster.gameVolume.gameMasterVolume);
        Assert.Equal(0f, AudioListener.volume);

        // The resolution list wraps: Right past its end gives 1280x720, and Left from there gives
        // 2560x1440.
        Tap(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.RightArrow);
        Assert.Equal("1280x720", Mesh("TitleMenu/OptionsGroup/ResolutionValue").text);
        Tap(KeyCode.LeftArrow);
        Assert.Equal("2560x1440", Mesh("TitleMenu/OptionsGroup/ResolutionValue").text);

        Tap(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.RightArrow);
        Assert.Equal(1, PlayerPrefs.GetInt("font"));
        Tap(KeyCode.DownArrow, KeyCode.LeftArrow);
        // Left on the language row goes to RUSSIAN, which resets the font preference to 0 and the
        // default font.
        Assert.Equal(TextDisplay.Language.RUSSIAN, TextDisplay.gameLanguage);
        Assert.Equal("Русский", Mesh("TitleMenu/OptionsGroup/LanguageValue").text);
        Assert.Equal(0, PlayerPrefs.GetInt("font"));
        Assert.Same(TitleScene.defaultFont, Mesh("TitleMenu/OptionsGroup/Font").font);
        // Trying to set the font again under RUSSIAN leaves the preference at 0.
        Tap(KeyCode.UpArrow, KeyCode.RightArrow);
        Assert.Equal(0, PlayerPrefs.GetInt("font"));
        Tap(KeyCode.DownArrow, KeyCode.RightArrow);
        // Right from RUSSIAN wraps the language list back to ENGLISH.
        Assert.Equal(TextDisplay.Language.ENGLISH, TextDisplay.gameLanguage);
    }
}
