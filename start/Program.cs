// The game's start: builds the title scene and runs it at 60 frames a second from the terminal's keys,
// printing the log and, whenever it changes, what the screen shows.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
    /// <summary>A terminal gives presses only, so a pressed key is held this long, then released.</summary>
    const int holdFrames = 6;

    public static int Main(string[] args)
    {
        // The default save location; a --data argument replaces it.
        Application.persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-start");
        for (int i = 0; i < args.Length; i++)
        {
            // ++i consumes the value even when it is not osx, and that value then falls through to
            // the --data test.
            if (args[i] == "--platform" && i + 1 < args.Length && args[++i] == "osx") Application.platform = RuntimePlatform.OSXPlayer;
            else if (args[i] == "--data" && i + 1 < args.Length) Application.persistentDataPath = args[++i];
        }
        Console.WriteLine("Keys: arrows move, Space activates, Return confirms, Escape opens the quit dialog, letters for rebinding. Ctrl+C stops.");

        TitleScene.Register();
        Host.LoadScene(TitleScene.name);

        Dictionary<KeyCode, int> held = new Dictionary<KeyCode, int>();
        Stopwatch clock = Stopwatch.StartNew();
        string shown = null, scene = null;
        for (long frame = 0; !Host.quit; frame++)
        {
            // Console.KeyAvailable throws when input is redirected, so in that case no keys are
            // read and frames just run.
            while (!Console.IsInputRedirected && Console.KeyAvailable)
            {
                KeyCode key = Map(Console.ReadKey(true));
                if (key == KeyCode.None) continue;
                // A repeat while the key is held only resets its countdown, so Host gets one Press
                // for each hold.
                if (!held.ContainsKey(key)) Host.Press(key);
                held[key] = holdFrames;
            }
            // Iterates over a copy because entries are removed. A key pressed in frame f is set to
            // 6 and counted down to 5 in that frame, reaches -1 in frame f+6 and is released
            // there, so the Host.Frame calls of frames f to f+5 see it held.
            foreach (KeyCode key in new List<KeyCode>(held.Keys))
                if (--held[key] < 0) { held.Remove(key); Host.Release(key); }

            Host.Frame();
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != scene)
                Console.WriteLine("scene: " + (scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name));
            string screen = TitleScene.Screen();
            if (screen != shown) Console.WriteLine("screen: " + (shown = screen));

            // Deadlines are measured from the start, so frame n ends at (n+1)*1000/60 ms: 16, 33,
            // 50 and so on. A late frame does not sleep at all, and later frames catch up instead
            // of drifting.
            long wait = (long)((frame + 1) * 1000.0 / 60.0) - clock.ElapsedMilliseconds;
            if (wait > 0) Thread.Sleep((int)wait);
        }
        return 0;
    }

    static KeyCode Map(ConsoleKeyInfo k)
    {
        switch (k.Key)
        {
            case ConsoleKey.UpArrow: return KeyCode.UpArrow;
            case ConsoleKey.DownArrow: return KeyCode.DownArrow;
            case ConsoleKey.LeftArrow: return KeyCode.LeftArrow;
            case ConsoleKey.RightArrow: return KeyCode.RightArrow;
            case ConsoleKey.Spacebar: return KeyCode.Space;
            case ConsoleKey.Enter: return KeyCode.Return;
            case ConsoleKey.Escape: return KeyCode.Escape;
            case ConsoleKey.Backspace: return KeyCode.Backspace;
            case ConsoleKey.Tab: return KeyCode.Tab;
        }
        // Relies on both enums listing A to Z, and below that the digits, in consecutive order.
        if (k.Key >= ConsoleKey.A && k.Key <= ConsoleKey.Z) return KeyCode.A + (k.Key - ConsoleKey.A);
        if (k.Key >= ConsoleKey.D0 && k.Key <= ConsoleKey.D9) return KeyCode.Alpha0 + (k.Key - ConsoleKey.D0);
        return KeyCode.None;
    }
}
