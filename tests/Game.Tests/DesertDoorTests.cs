using UnityEngine;
using Xunit;

public class DesertDoorTests : PuzzleScene
{
    [Fact]
    public void J23_ThreeDesertButtonsOpenTheSandDoor()
    {
        Boot();
        DesertDoorSandBehaviour door = null;
        DesertButtonBehaviour[] buttons = new DesertButtonBehaviour[3];
        LoadLevel(() =>
        {
            for (int i = 0; i < 3; i++) buttons[i] = new GameObject("Button" + i).AddComponent<DesertButtonBehaviour>();
            door = new GameObject("SandDoor").AddComponent<DesertDoorSandBehaviour>();
            door.button1 = buttons[0];
            door.button2 = buttons[1];
            door.button3 = buttons[2];
            door.cutscene = Cutscene("sandDoor");
        });
        buttons[0].Activate();
        Host.RunSeconds(0.5f);
        Assert.Equal(-0.05f, buttons[0].transform.position.y, 3);
        Host.RunSeconds(0.55f);
        Assert.Equal(-0.1f, buttons[0].transform.position.y, 3);
        buttons[1].Activate();
        Assert.False(Ran("sandDoor"));
        buttons[2].Activate();
        Assert.True(Ran("sandDoor"));
        Assert.False(door.gameObject.activeSelf);
    }
}
