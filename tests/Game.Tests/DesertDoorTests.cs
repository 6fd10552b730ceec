/*
 * Builds three desert buttons, each activated by name from a cutscene under the hero's path, and a
 * sand door that waits for all three. Walking over the triggers in turn shows that a pressed
 * button sinks and that only the third one runs the door's cutscene and hides the door.
 */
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
            PlayerMovement hero = HeroAt(0f);
            Box("Floor", -10f, -1f, 20f, 0f);
            // The hero steps on each button's cutscene, which activates the button.
            for (int i = 0; i < 3; i++)
            {
                buttons[i] = new GameObject("Button" + i).AddComponent<DesertButtonBehaviour>();
                // The action addresses the button by its GameObject name, so the cutscene text and
                // the name must match.
                CutsceneTrigger step = Cutscene("step" + i, "ACTION_OBJECT_ACTIVATE Button" + i);
                // Triggers sit at x 3, 6 and 9, the points WalkTo later reaches one by one.
                step.transform.position = new Vector3(3f + 3f * i, 1f, 0f);
                step.triggerer = hero.gameObject;
            }
            door = new GameObject("SandDoor").AddComponent<DesertDoorSandBehaviour>();
            door.button1 = buttons[0];
            door.button2 = buttons[1];
            door.button3 = buttons[2];
            door.cutscene = Cutscene("sandDoor");
        });
        WalkTo(3f);
        Host.RunSeconds(1f);
        // An activated button sinks to -0.1 within a second, while an untouched one stays at 0.
        Assert.Equal(-0.1f, buttons[0].transform.position.y, 3);
        Assert.Equal(0f, buttons[1].transform.position.y);
        WalkTo(6f);
        Assert.False(Ran("sandDoor"));
        WalkTo(9f);
        Assert.True(Ran("sandDoor"));
        Assert.False(door.gameObject.activeSelf);
    }
}
