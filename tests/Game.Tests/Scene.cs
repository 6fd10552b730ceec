using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts a fresh engine with its own data folder and the start's title scene builder.</summary>
public abstract class Scene : IDisposable
{
    protected readonly List<string> log = new List<string>();
    readonly string data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected Scene()
    {
        Host.Reset();
        Host.log = log.Add;
        Application.persistentDataPath = data;
        // Steam is there only for a test that names its app id.
        Environment.SetEnvironmentVariable("SteamAppId", null);
        TitleScene.Register();
    }

    protected void Boot() { Host.LoadScene(TitleScene.name); }

    /// <summary>Restarts the program: a new engine over the same data folder.</summary>
    protected void Restart()
    {
        Host.Reset();
        TitleScene.Register();
        Boot();
    }

    protected static tk2dTextMesh Mesh(string path) { return GameObject.Find(path).GetComponent<tk2dTextMesh>(); }

    protected static void Tap(params KeyCode[] keys) { foreach (KeyCode k in keys) Host.Tap(k); }

    public void Dispose()
    {
        Assert.Empty(Host.exceptions);
        Host.Reset();
        if (Directory.Exists(data)) Directory.Delete(data, true);
    }
}
