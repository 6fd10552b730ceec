/*
 * Drives the title menu, the quit dialog and control rebinding with key taps after Boot, reading
 * text meshes by their hierarchy path. The highlighted item shows alpha 1 and dimmed items a lower
 * alpha. The two-second wait after Boot matters, because a Down tap made before it leaves Start
 * highlighted. Save slots are seeded in PlayerPrefs before Boot so the menu reads them, and each
 * item is reached by counting Down taps from the top of its group.
 */
using UnityEngine;
using Xunit;

public class TitleMenuTests : Scene
{
    [Fact]
    public void J16_UpDownMoveTheHighlightAndReturnSwitchesGroup()
    {
        Boot();
        Tap(KeyCode.DownArrow);
        Assert.Equal(1f, Mesh("TitleMenu/MainGroup/Start").color.a);
        Host.RunSeconds(2f);
        // Down, Down, Up lands on Prologue, the second item; one more Down and Return picks the
        // third item, which opens the options group.
        Tap(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.UpArrow);
        Assert.Equal(0.2f, Mesh("TitleMenu/MainGroup/Start").color.a, 4);
        Assert.Equal(1f, Mesh("TitleMenu/MainGroup/Prologue").color.a);
        Tap(KeyCode.DownArrow, KeyCode.Return);
        Host.RunSeconds(1f);
        Assert.Contains("switch menu completed", log);
        // After the switch the main group no longer exists under TitleMenu.
        Assert.Null(GameObject.Find("TitleMenu/MainGroup"));
        Assert.Equal(1f, Mesh("TitleMenu/OptionsGroup/Volume").color.a);
    }
}

public class TitleMenuSlotTests : Scene
{
    [Fact]
    public void J16_EraseAsksFirstAndASlotAtThePrologueLoadsItsScene()
    {
        // Slot 2 is marked as saved before Boot so the save group lists it.
        PlayerPrefs.SetInt("save2", 1);
        Boot();
        Host.RunSeconds(2f);
        Tap(KeyCode.Return);
        Host.RunSeconds(1f);
        Assert.Equal("Prologue", Mesh("TitleMenu/SaveGroup/Save1Value").text);
        // Down then Return picks the second slot and opens its management group; Down then Return
        // there picks erase, which asks first.
        Tap(KeyCode.DownArrow, KeyCode.Return);
        Host.RunSeconds(1f);
        Assert.NotNull(GameObject.Find("TitleMenu/SaveManGroup"));
        Tap(KeyCode.DownArrow, KeyCode.Return);
        Host.RunSeconds(1f);
        Assert.Equal("Erase this save?", Mesh("TitleMenu/SaveManGroup2/EraseQuestion").text);
        Assert.True(PlayerPrefs.HasKey("save2"));
        Tap(KeyCode.Return);
        Host.RunSeconds(1f);
        // Only the confirming Return removes the save2 key.
        Assert.False(PlayerPrefs.HasKey("save2"));
        Assert.Equal("Prologue", Mesh("TitleMenu/SaveGroup/Save2Value").text);
        Tap(KeyCode.Return);
        Host.RunSeconds(2f);
        // A slot at the prologue loads the 15a_quarto scene.
        Assert.Equal("15a_quarto", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void J16_ContinueGivesGameMasterTheSlotsPages()
    {
        PlayerPrefs.SetInt("save3", 1);
        // Slot 3 is seeded with page 4 only, so continuing must give GameMaster page 4 and not
        // page 3.
        PlayerPrefs.SetInt("save3Page4", 1);
        Boot();
        Host.RunSeconds(2f);
        Tap(KeyCode.Return);
        Host.RunSeconds(1f);
        Tap(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
        Host.RunSeconds(1f);
        Tap(KeyCode.Return);
        Assert.True(GameMaster.HasPage(4));
        Assert.False(GameMaster.HasPage(3));
    }

    [Fact]
    public void J16_CreditsReturnAndExit()
    {
        Boot();
        Host.RunSeconds(2f);
        // Three Down taps reach Credits, the fourth main item; from there one more Down reaches
        // the item that quits.
        Tap(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
        Host.RunSeconds(1f);
        Assert.Equal("Thank you for playing.", Mesh("TitleMenu/CreditsGroup/Thanks").text);
        Tap(KeyCode.Return);
        Host.RunSeconds(1f);
        Assert.Equal(1f, Mesh("TitleMenu/MainGroup/Credits").color.a);
        Tap(KeyCode.DownArrow, KeyCode.Return);
        Assert.True(Host.quit);
    }
}

public class QuitDialogTests : Scene
{
    [Fact]
    public void J15_EscapeOpensTheDialogNoClosesItAndYesQuits()
    {
        Boot();
        Host.RunSeconds(2f);
        Tap(KeyCode.Escape);
        Assert.Equal(InputMaster.TargetInput.QUIT, InputMaster.targetInput);
        Host.RunSeconds(0.5f);
        // The dialog opens with No highlighted and Yes dimmed to 0.3.
        Assert.Equal(1f, Mesh("GameMaster/QuitDialog/No").color.a);
        Assert.Equal(0.3f, Mesh("GameMaster/QuitDialog/Yes").color.a, 4);
        Tap(KeyCode.Escape);
        Assert.False(GameMaster.gameQuit.open);
        // Escape reopens the dialog and Space answers No, returning input to the game.
        Tap(KeyCode.Escape, KeyCode.Space);
        Assert.Equal(InputMaster.TargetInput.GAME, InputMaster.targetInput);
        Host.RunSeconds(1f);
        // Closing with No must not log a halfway menu switch.
        Assert.DoesNotContain("switch menu halfway", log);
        // Right moves the highlight from No to Yes, and Return quits.
        Tap(KeyCode.Escape, KeyCode.RightArrow, KeyCode.Return);
        Assert.True(Host.quit);
    }
}

public class RebindTests : Scene
{
    [Fact]
    public void J18_ActivateOnAControlTakesTheNextKeySwapsItAndUnlocksTheMenu()
    {
        Boot();
        Host.RunSeconds(2f);
        Tap(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
        Host.RunSeconds(1f);
        // Seven Down taps in the options group reach the controls entry.
        for (int i = 0; i < 7; i++) Tap(KeyCode.DownArrow);
        Tap(KeyCode.Return);
        Host.RunSeconds(1f);
        Assert.Equal("UpArrow", Mesh("TitleMenu/ControlsGroup/UpValue").text);
        Tap(KeyCode.Space);
        Assert.Equal("Press a key", Mesh("TitleMenu/ControlsGroup/UpValue").text);
        // W was song two's key, so binding it to Up swaps the keys: Up takes W, song two takes
        // UpArrow, and both are written to PlayerPrefs.
        Tap(KeyCode.W);
        Assert.Equal("W", Mesh("TitleMenu/ControlsGroup/UpValue").text);
        Assert.Equal("UpArrow", Mesh("TitleMenu/ControlsGroup/Song2Value").text);
        Assert.Equal("W", PlayerPrefs.GetString("upKey"));
        Assert.Equal("UpArrow", PlayerPrefs.GetString("song2Key"));
        Tap(KeyCode.DownArrow);
        // The Down tap moves the highlight after the capture, showing that the menu accepts
        // navigation again.
        Assert.Equal(1f, Mesh("TitleMenu/ControlsGroup/Down").color.a);
    }
}
