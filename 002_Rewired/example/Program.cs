// The plug-in's example: it does the host's part. It starts the Unity and Rewired stand-ins as macOS,
// attaches a virtual gamepad to the C stand-in of the frameworks, moves and presses it, vibrates it and
// detaches it, printing after each step what the player's actions and the game's InputMaster see, and
// once, while the stick is pushed, the text of the plug-in's element identifier tool.
using System;
using System.IO;
using System.Runtime.InteropServices;
using Rewired;
using Rewired.Interfaces;
using Rewired.Internal;
using UnityEngine;

public static class Program
{
    [DllImport("macos_stub")] static extern uint stub_attach(int vendor, int product, string manufacturer, string name, string transport, int usage, int axes, int hat, int buttons, int motors);
    [DllImport("macos_stub")] static extern int stub_set_value(uint device, int page, int usage, long value);
    [DllImport("macos_stub")] static extern void stub_detach(uint device);
    [DllImport("macos_stub")] static extern int stub_motor_levels(uint device, out int left, out int right);

    const int X = 0x30, Y = 0x31, Hat = 0x39, GenericDesktop = 1, Button = 9;

    public static void Main()
    {
        Application.platform = RuntimePlatform.OSXPlayer;
        Application.persistentDataPath = Path.GetTempPath();
        Host.log = line => Console.WriteLine("  log: " + line);
        new GameObject("Rewired Input Manager").AddComponent<InputManager>();
        new GameObject("InputMaster").AddComponent<InputMaster>();
        Host.Frame();

        Console.WriteLine("attach an Xbox 360 pad (2 motors): 4 axes, a hat, 12 buttons");
        uint pad = stub_attach(0x045E, 0x028E, "Microsoft", "Controller", "USB", 5, 4, 1, 12, 2);
        Show();
        // The element identifier tool, made through the platform initializer that the core loaded by name.
        IElementIdentifierTool tool = ((PlatformInitializer)Rewired.Utils.Platforms.OSX.Main.GetPlatformInitializer()).CreateTool("OSX");
        GUIText toolText = new GUIText();
        tool.Initialize(toolText);
        tool.Start();
        tool.Update();
        Console.WriteLine("push the left stick left");
        stub_set_value(pad, GenericDesktop, X, -32768);
        Show();
        tool.Update();
        Console.WriteLine("  element identifier tool:\n    " + toolText.text.TrimEnd().Replace("\n", "\n    "));
        tool.OnDestroy();
        Console.WriteLine("let the stick go, press button 1");
        stub_set_value(pad, GenericDesktop, X, 0);
        stub_set_value(pad, Button, 1, 1);
        Show();
        Console.WriteLine("release button 1, press the hat up");
        stub_set_value(pad, Button, 1, 0);
        stub_set_value(pad, GenericDesktop, Hat, 0);
        Show();
        Console.WriteLine("let the hat go");
        stub_set_value(pad, GenericDesktop, Hat, 8);
        Show();

        Console.WriteLine("vibrate on, InputMaster.CtrlVibrate(0.75, 0.5 s)");
        InputMaster.vibrateIsOn = true;
        InputMaster.CtrlVibrate(0.75f, 0.5f);
        Host.Frame();
        Motors(pad);
        Console.WriteLine("half a second later");
        Host.RunSeconds(0.5f);
        Motors(pad);

        Console.WriteLine("detach the pad");
        stub_detach(pad);
        Show();
        Host.Reset();
    }

    /// <summary>Runs a frame and prints the joysticks, player 0's held actions and InputMaster's flags.</summary>
    static void Show()
    {
        Host.Frame();
        string joysticks = "", actions = "";
        foreach (Joystick j in ReInput.controllers.Joysticks) joysticks += " " + j.name;
        Player player = ReInput.players.GetPlayer(0);
        foreach (string action in UnityEngine.Object.FindObjectOfType<InputManager>().actions)
            if (player.GetButton(action)) actions += " " + action;
        Console.WriteLine("  joysticks:" + (joysticks == "" ? " none" : joysticks));
        Console.WriteLine("  player 0 actions held:" + (actions == "" ? " none" : actions));
        Console.WriteLine("  InputMaster: ctrlType " + InputMaster.ctrlType + ", held Up " + InputMaster.HoldKeyUp + ", Left " + InputMaster.HoldKeyLeft
            + ", Activate " + InputMaster.HoldKeyActivate + "; Activate down " + InputMaster.DownKeyActivate);
    }

    static void Motors(uint pad)
    {
        stub_motor_levels(pad, out int left, out int right);
        Console.WriteLine("  motors: left " + left + ", right " + right + " (0-255)");
    }
}
