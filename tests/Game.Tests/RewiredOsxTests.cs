/*
 * Runs the game as macOS, with HID devices attached, driven and removed through the macos_stub
 * entry points, and checks how Rewired picks them up. OsxScene switches the platform and clears
 * devices before each test. Its helpers attach pads, find the single joystick and reach the
 * InputManager. The tests cover which devices become joysticks, routing of axes, buttons and hats
 * to actions and InputMaster, reconnection, vibration, the element tool, and display wake pings.
 */
using System;
using System.Runtime.InteropServices;
using Rewired;
using Rewired.Internal;
using UnityEngine;
using Xunit;

/// <summary>Runs the title scene as macOS, with virtual HID devices in the C stand-in of the frameworks.</summary>
public abstract class OsxScene : Level, IDisposable
{
    [DllImport("macos_stub")] protected static extern uint stub_attach(int vendor, int product, string manufacturer, string name, string transport, int usage, int axes, int hat, int buttons, int motors);
    [DllImport("macos_stub")] protected static extern int stub_set_value(uint device, int page, int usage, long value);
    [DllImport("macos_stub")] protected static extern int stub_set_range(uint device, int page, int usage, int size, long min, long max);
    [DllImport("macos_stub")] protected static extern void stub_detach(uint device);
    [DllImport("macos_stub")] protected static extern int stub_motor_levels(uint device, out int left, out int right);
    [DllImport("macos_stub")] protected static extern int stub_activity_count();
    [DllImport("macos_stub")] static extern void stub_reset();

    /// <summary>
    /// The platform is set before Boot can run, and stub_reset clears devices left by earlier
    /// tests.
    /// </summary>
    protected OsxScene()
    {
        Application.platform = RuntimePlatform.OSXPlayer;
        stub_reset();
    }

    /// <summary>
    /// Attaches a device with 4 axes, 1 hat and 12 buttons over USB. Without arguments it has the
    /// default IDs and usage 5, the setup the tests use as an ordinary gamepad.
    /// </summary>
    protected static uint Pad(int vendor = 0x045E, int product = 0x028E, string name = "Controller", int usage = 5, int motors = 0)
    {
        return stub_attach(vendor, product, "Maker", name, "USB", usage, 4, 1, 12, motors);
    }

    /// <summary>
    /// Returns null unless exactly one joystick is connected, so tests that expect a single pad
    /// fail plainly when there are more.
    /// </summary>
    internal static PlatformJoystick Joystick() { return ReInput.controllers.Joysticks.Count == 1 ? (PlatformJoystick)ReInput.controllers.Joysticks[0] : null; }

    protected static InputManager Manager() { return UnityEngine.Object.FindObjectOfType<InputManager>(); }

    /// <summary>
    /// The finally block restores the Linux platform even if the base Dispose throws, so later
    /// tests never inherit macOS.
    /// </summary>
    public new void Dispose()
    {
        try { base.Dispose(); }
        finally { Application.platform = RuntimePlatform.LinuxPlayer; }
    }
}

public class RewiredOsxTests : OsxScene
{
    [Fact]
    public void R1_OnOsxTheInputManagerRunsThePlugInsJoystickManagerAndElsewhereNone()
    {
        // The pad is attached before Boot. It is only counted after the first frame, since
        // deviceCount starts at 0.
        Pad();
        Boot();
        PlatformInputManager manager = Manager().platformInputManager;
        Assert.Equal("JoystickInputManager", manager.GetType().Name);
        Assert.Equal(0, manager.deviceCount);
        Host.Frame();
        Assert.Equal(1, manager.deviceCount);

        // On Windows the same boot leaves no platform input manager.
        Application.platform = RuntimePlatform.WindowsPlayer;
        Restart();
        Assert.Null(Manager().platformInputManager);
    }

    [Fact]
    public void R2_AGamepadBecomesAConnectedJoystickAndOtherDevicesNone()
    {
        Boot();
        // Devices with usage 8 or 2 are not taken as joysticks, while the default usage 5 is.
        Pad(0x046D, 0xC626, "Space Navigator", 8);
        Pad(0x1234, 0x0001, "Mouse", 2);
        Host.Frame();
        Assert.Empty(ReInput.controllers.Joysticks);

        Pad(0x1234, 0x5678, "Gamepad Pro");
        Host.Frame();
        PlatformJoystick joystick = Joystick();
        Assert.Equal("Gamepad Pro", joystick.name);
        Assert.True(joystick.isConnected);
        // The hardware counts match what Pad attached: 4 axes, 12 buttons, 1 hat.
        Assert.Equal(new[] { 4, 12, 1 }, new[] { joystick.hardware.hardwareAxisCount, joystick.hardware.hardwareButtonCount, joystick.hardware.hardwareHatCount });
        Assert.Same(joystick, ReInput.players.GetPlayer(0).controllers.Joysticks[0]);
        Assert.Contains("Rewired: joystick " + joystick.id + " connected: Gamepad Pro", log);

        // A second pad of the same model is a joystick of its own.
        uint twin = Pad(0x1234, 0x5678, "Gamepad Pro");
        Host.Frame();
        // Pressing a button on the twin only affects the second joystick, which shows the two
        // identical pads are kept apart.
        stub_set_value(twin, 9, 1, 1);
        Host.Frame();
        Assert.Equal(2, ReInput.controllers.Joysticks.Count);
        Assert.True(((PlatformJoystick)ReInput.controllers.Joysticks[1]).GetButton(0) && !joystick.GetButton(0));
    }

    [Fact]
    public void R3_StickButtonAndHatReachTheActionsAndInputMasterWhichTellsThePadsApart()
    {
        Boot();
        uint pad = Pad();
        Host.Frame();
        // A full positive value on this axis reads as 1 on joystick axis 1 and drives the "Down"
        // action. InputMaster also reports hold, and the default IDs give the XBOX type.
        stub_set_value(pad, 1, 0x31, 32767);
        Host.Frame();
        Assert.Equal(1f, Joystick().GetAxis(1), 2);
        Assert.True(ReInput.players.GetPlayer(0).GetButton("Down"));
        Assert.True(InputMaster.DownKeyDown && InputMaster.HoldKeyDown);
        Assert.Equal(InputMaster.CtrlType.XBOX, InputMaster.ctrlType);
        stub_set_value(pad, 1, 0x31, 0);
        // Releasing the axis and pressing button usage 1 while setting the hat to 2 yields buttons
        // 0 and 17, which InputMaster reports as Activate and Right. Hold is no longer down.
        stub_set_value(pad, 9, 1, 1);
        stub_set_value(pad, 1, 0x39, 2);
        Host.Frame();
        Assert.True(Joystick().GetButton(0) && Joystick().GetButton(17));
        Assert.True(InputMaster.DownKeyActivate && InputMaster.DownKeyRight);
        Assert.False(InputMaster.HoldKeyDown);

        // Each pass swaps in a pad with other IDs and checks that InputMaster takes its type from
        // those IDs once it is used.
        foreach (var (vendor, product, type) in new[] { (0x054C, 0x05C4, InputMaster.CtrlType.PS), (0x1234, 0x5678, InputMaster.CtrlType.GENERIC) })
        {
            stub_detach(pad);
            pad = Pad(vendor, product);
            Host.Frame();
            stub_set_value(pad, 9, 2, 1);
            Host.Frame();
            Assert.Equal(type, InputMaster.ctrlType);
            Assert.True(InputMaster.DownKeySong3);
        }
    }

    [Fact]
    public void R4_DetachDisconnectsAndReattachGivesBackTheIds()
    {
        Boot();
        uint pad = Pad();
        Host.Frame();
        PlatformJoystick joystick = Joystick();
        stub_detach(pad);
        Host.Frame();
        Assert.False(joystick.isConnected);
        Assert.Empty(ReInput.players.GetPlayer(0).controllers.Joysticks);
        // A different device attached first does not take the old id. The pad of the original
        // model gets back its id and name.
        Pad(0x1234, 0x5678, "Other");
        Pad();
        Host.Frame();
        Assert.Equal(2, ReInput.controllers.Joysticks.Count);
        Assert.Contains(ReInput.controllers.Joysticks, j => ((PlatformJoystick)j).id == joystick.id && j.name == joystick.name);
    }

    [Fact]
    public void R5_CtrlVibrateDrivesTheXbox360PadsMotorsUntilItsDurationEnds()
    {
        Boot();
        // The pad is given two motors so vibration levels can be read back.
        uint pad = Pad(motors: 2);
        Host.Frame();
        stub_set_value(pad, 9, 1, 1);
        Host.Frame();
        InputMaster.vibrateIsOn = true;
        InputMaster.CtrlVibrate(0.5f, 0.1f);
        Host.Frame();
        stub_motor_levels(pad, out int left, out int right);
        // Strength 0.5 puts the left motor between 120 and 135. After 0.15 s, past the 0.1 s
        // duration, it reads 0.
        Assert.InRange(left, 120, 135);
        Host.RunSeconds(0.15f);
        stub_motor_levels(pad, out left, out right);
        Assert.Equal(0, left);
    }

    [Fact]
    public void R6_TheElementIdentifierToolListsDevicesAndShowsValues()
    {
        Boot();
        // The OSX tool is created through the platform initializer and writes its report into the
        // GUIText.
        Rewired.Interfaces.IElementIdentifierTool tool = Manager().platformInitializer.CreateTool("OSX");
        GUIText text = new GUIText();
        tool.Initialize(text);
        tool.Start();
        uint pad = Pad(name: "Tool Pad");
        tool.Update();
        Assert.Contains("1 connected devices:\nTool Pad\n", text.text);
        stub_set_value(pad, 1, 0x30, -32768);
        tool.Update();
        Assert.Contains("Stick 0 Axis X: = -65536", text.text);

        // A pressure button shows its share of its own range: 50 of 0..100 is half way.
        stub_detach(pad);
        pad = Pad(name: "Tool Pad");
        // The button is given a range of 0 to 100, so the tool scales its value against that
        // range.
        stub_set_range(pad, 9, 1, 8, 0, 100);
        tool.Update();
        stub_set_value(pad, 9, 1, 50);
        tool.Update();
        Assert.Contains("Buttons  = 0: 0.50", text.text);
        tool.OnDestroy();
    }

    [Fact]
    public void R7_InputKeepsTheDisplayAwake()
    {
        // Linux's OSVersion is its kernel's, below 10.7, so the helper pings with UpdateSystemActivity
        // at most every 30 s, when there was input since the last ping.
        Boot();
        uint pad = Pad();
        Host.Frame();
        stub_set_value(pad, 9, 1, 1);
        // The button is pressed once and no ping comes before 30 s. Just after, exactly one ping
        // is counted.
        Host.RunSeconds(29.5f);
        Assert.Equal(0, stub_activity_count());
        Host.RunSeconds(1f);
        Assert.Equal(1, stub_activity_count());
    }
}
