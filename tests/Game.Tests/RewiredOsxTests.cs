using System;
using System.Runtime.InteropServices;
using Rewired;
using Rewired.Internal;
using UnityEngine;
using Xunit;

/// <summary>Runs the title scene as macOS, with virtual HID devices in the C stand-in of the frameworks.</summary>
public abstract class OsxScene : Scene, IDisposable
{
    [DllImport("macos_stub")] protected static extern uint stub_attach(int vendor, int product, string manufacturer, string name, string transport, int usage, int axes, int hat, int buttons, int motors);
    [DllImport("macos_stub")] protected static extern int stub_set_value(uint device, int page, int usage, long value);
    [DllImport("macos_stub")] protected static extern void stub_detach(uint device);
    [DllImport("macos_stub")] protected static extern int stub_motor_levels(uint device, out int left, out int right);
    [DllImport("macos_stub")] protected static extern int stub_assertion_count();
    [DllImport("macos_stub")] protected static extern int stub_activity_count();
    [DllImport("macos_stub")] static extern void stub_reset();

    protected OsxScene()
    {
        Application.platform = RuntimePlatform.OSXPlayer;
        stub_reset();
    }

    protected static uint Pad(int vendor = 0x045E, int product = 0x028E, string name = "Controller", int usage = 5, int motors = 0)
    {
        return stub_attach(vendor, product, "Maker", name, "USB", usage, 4, 1, 12, motors);
    }

    internal static PlatformJoystick Joystick() { return ReInput.controllers.Joysticks.Count == 1 ? (PlatformJoystick)ReInput.controllers.Joysticks[0] : null; }

    protected static InputManager Manager() { return UnityEngine.Object.FindObjectOfType<InputManager>(); }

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
        Pad();
        Boot();
        PlatformInputManager manager = Manager().platformInputManager;
        Assert.Equal("JoystickInputManager", manager.GetType().Name);
        Assert.Equal(0, manager.deviceCount);
        Host.Frame();
        Assert.Equal(1, manager.deviceCount);

        Application.platform = RuntimePlatform.WindowsPlayer;
        Restart();
        Assert.Null(Manager().platformInputManager);
    }
}
