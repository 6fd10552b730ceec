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
        Tap(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.UpArrow);
        Assert.Equal(0.2f, Mesh("TitleMenu/MainGroup/Start").color.a, 4);
        Assert.Equal(1f, Mesh("TitleMenu/MainGroup/Prologue").color.a);
        Tap(KeyCode.DownArrow, KeyCode.Return);
        Host.RunSeconds(1f);
        Assert.Contains("switch menu completed", log);
        Assert.Null(GameObject.Find("TitleMenu/MainGroup"));
        Assert.Equal(1f, Mesh("TitleMenu/OptionsGroup/Volume").color.a);
    }
}
