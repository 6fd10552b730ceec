/*
 * Tests the inventory overlay under the macOS setup. Items are added out of order and laid out by
 * inventoryPosition, and the last added item takes focus. The Inventory key or a pad's button
 * opens and browses it, and the use prompt follows the pad type.
 */
using UnityEngine;
using Xunit;

public class InventoryTests : OsxScene
{
    /// <summary>
    /// Creates an item under the inventory's hierarchyGroup, so it moves with the group. Its first
    /// description ID is "i_"+name and its use prompt is "i_use".
    /// </summary>
    static InventoryObject Item(InventoryMaster inventory, string name, int position)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = inventory.hierarchyGroup.transform;
        go.AddComponent<tk2dSprite>();
        InventoryObject item = go.AddComponent<InventoryObject>();
        item.inventoryPosition = position;
        item.inventoryDescription1ID = "i_" + name;
        item.inventoryDescription2ID = item.inventoryDescription3ID = item.inventoryDescription4ID = "";
        item.inventoryDescription5ID = "i_use";
        item.listOfInputText = new[] { "i_use" };
        return item;
    }

    /// <summary>
    /// Holds a pad button for one frame through the HID button page. The 1.1 s wait lets the open
    /// or close transition finish before the next step.
    /// </summary>
    void Press(uint pad, int button)
    {
        stub_set_value(pad, 9, button, 1);
        Host.Frame();
        stub_set_value(pad, 9, button, 0);
        Host.RunSeconds(1.1f);
    }

    [Fact]
    public void J14_AddItemSortsAndFocusesTheInventoryKeyOpensBrowsesAndPromptsFollowThePad()
    {
        Boot();
        // Each ID maps to its upper-case form, so an assertion shows which ID was displayed.
        foreach (string key in new[] { "i_key", "i_lamp", "i_map", "i_use", "i_use_ps", "i_use_xbox" })
            GameMaster.textDisplay.textDictionary[key] = key.ToUpper();
        InventoryMaster inventory = null;
        InventoryObject key1 = null, lamp = null, map = null;
        // The builder is registered under "level" instead of being passed to LoadLevel, so the
        // later reload runs it again and rebuilds the inventory and items.
        Host.scenes["level"] = () =>
        {
            HeroAt(0f);
            Box("Floor", -10f, -1f, 10f, 0f);
            // The tutorial trigger covers x 2 to 4, and its invisible wall sits at 4 to 4.2.
            Trigger<InventoryTutorialCheck>(2f, 0f, 4f, 2f).invisWall = Box("InvisibleWall", 4f, 0f, 4.2f, 2f);
            GameObject overlay = new GameObject("Inventory");
            inventory = overlay.AddComponent<InventoryMaster>();
            inventory.hierarchyGroup = new GameObject("Items");
            inventory.hierarchyGroup.transform.parent = overlay.transform;
            inventory.background = new GameObject("Background");
            inventory.background.AddComponent<Renderer>();
            inventory.textMeshes = new tk2dTextMesh[5];
            for (int i = 0; i < 5; i++) inventory.textMeshes[i] = new GameObject("Line" + i).AddComponent<tk2dTextMesh>();
            inventory.smallScale = 0.5f;
            inventory.largeScale = 1f;
            inventory.gap = 2f;
            inventory.listOfObjects = new[] { key1 = Item(inventory, "key", 0), lamp = Item(inventory, "lamp", 1), map = Item(inventory, "map", 2) };
        };
        GameMaster.LoadLevel("level", Color.black, 0f, 0f);
        Host.RunFrames(2);

        // The tutorial's wall holds the hero until the Inventory key opens the empty inventory.
        WalkTo(5f);
        // The wall stops the hero between 3.4 and 3.6.
        Assert.InRange(GameMaster.player.transform.position.x, 3.4f, 3.6f);
        Tap(KeyCode.I);
        Host.RunSeconds(1f);
        Assert.Null(GameObject.Find("InvisibleWall"));
        Assert.Equal("Nothing here yet.", inventory.textMeshes[1].text);
        Assert.Equal(1f, inventory.textMeshes[1].color.a);
        Tap(KeyCode.I);
        Host.RunSeconds(1f);
        WalkTo(5f);

        InventoryMaster.AddItem(map);
        InventoryMaster.AddItem(key1);
        InventoryMaster.AddItem(lamp);
        // Added as map, key, lamp, the items still lie in inventoryPosition order, spaced by gap
        // 2: key 0, lamp 2, map 4.
        Assert.Equal(new[] { 0f, 2f, 4f }, new[] { key1.transform.localPosition.x, lamp.transform.localPosition.x, map.transform.localPosition.x });
        Assert.Equal("I_LAMP", inventory.textMeshes[0].text);
        Host.RunSeconds(1f);
        // Only the focused lamp grows to largeScale 1, and the others stay at smallScale 0.5.
        Assert.Equal(new[] { 0.5, 1, 0.5 }, new[] { System.Math.Round(key1.transform.localScale.x, 2), System.Math.Round(lamp.transform.localScale.x, 2), System.Math.Round(map.transform.localScale.x, 2) });
        // The group shifts by -2, which brings the lamp at x 2 to the centre.
        Assert.Equal(-2f, inventory.hierarchyGroup.transform.localPosition.x, 2);

        Tap(KeyCode.I);
        Host.RunSeconds(1f);
        Assert.True(InventoryMaster.open);
        Assert.Equal(InputMaster.TargetInput.INVENTORY, InputMaster.targetInput);
        Assert.Equal(1f, lamp.GetComponent<tk2dSprite>().color.a, 3);
        Assert.Equal(0.7f, inventory.background.GetComponent<Renderer>().material.color.a, 3);
        Assert.Equal("I_USE", inventory.textMeshes[4].text);
        // Two Lefts from the lamp stop at the key, the first item, with no wrap. Three Rights then
        // stop at the map, the last one.
        Tap(KeyCode.LeftArrow, KeyCode.LeftArrow);
        Assert.Equal("I_KEY", inventory.textMeshes[0].text);
        Tap(KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow);
        Assert.Equal("I_MAP", inventory.textMeshes[0].text);
        Tap(KeyCode.I);
        Host.RunSeconds(1f);
        Assert.False(InventoryMaster.open);
        // Closing fades the text lines and hands input back to the game.
        Assert.Equal(0f, inventory.textMeshes[0].color.a);
        Assert.Equal(InputMaster.TargetInput.GAME, InputMaster.targetInput);

        // The inventory button of a PS pad, then of an Xbox pad, opens it with that pad's prompt.
        uint pad = Pad(0x054C, 0x05C4);
        Host.Frame();
        Press(pad, 7);
        Assert.Equal("I_USE_PS", inventory.textMeshes[4].text);
        Press(pad, 7);
        stub_detach(pad);
        // Pad() with its default IDs yields the Xbox prompt.
        pad = Pad();
        Host.Frame();
        Press(pad, 7);
        Assert.Equal("I_USE_XBOX", inventory.textMeshes[4].text);
        Press(pad, 7);
        Assert.False(InventoryMaster.open);

        // A level loaded again has its own inventory, which focuses its first item.
        GameMaster.LoadLevel("level", Color.black, 0f, 0f);
        Host.RunFrames(2);
        InventoryMaster.AddItem(map);
        Assert.Equal("I_MAP", inventory.textMeshes[0].text);
    }
}
