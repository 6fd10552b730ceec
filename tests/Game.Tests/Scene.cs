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

    /// <summary>Loads a level that this builder makes, after the boot scene's persistent objects.</summary>
    protected static void LoadLevel(Action build)
    {
        Host.scenes["level"] = build;
        Host.LoadScene("level");
    }

    /// <summary>The hero as a level holds it (call it inside a level's builder): CharacterController,
    /// PlayerMovement and PlayerAnimations, with the Animator on its model.</summary>
    protected static PlayerMovement Hero()
    {
        GameObject hero = new GameObject("Player");
        hero.tag = "Player";
        hero.AddComponent<CharacterController>();
        PlayerMovement movement = hero.AddComponent<PlayerMovement>();
        movement.speed = 3f;
        movement.acceleration = 10f;
        movement.gravity = 20f;
        movement.climbSpeed = 2f;
        PlayerAnimations animations = hero.AddComponent<PlayerAnimations>();
        PlayerAnimations.FootstepGroup[] surfaces = { new PlayerAnimations.FootstepGroup { name = "ground", footsteps = new AudioClip[0] } };
        animations.footstepGroups = animations.crouchFootsteps = animations.fallFootsteps = surfaces;
        animations.direction = PlayerAnimations.TurnDirection.RIGHT;
        animations.turnRate = 4f;
        animations.minRandomAnimationTime = animations.maxRandomAnimationTime = 5f;
        animations.numRandomAnimations = 1;
        GameObject model = new GameObject("Model");
        model.transform.parent = hero.transform;
        model.AddComponent<Animator>();
        return movement;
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
