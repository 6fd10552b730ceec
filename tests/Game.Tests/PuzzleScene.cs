using System;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Levels with the hero and the cutscene objects that puzzles and props run.</summary>
public abstract class PuzzleScene : Scene
{
    /// <summary>A cutscene object as a level holds it, with a one-line script named after it.</summary>
    protected static CutsceneTrigger Cutscene(string name)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<BoxCollider>().isTrigger = true;
        CutsceneTrigger cutscene = go.AddComponent<CutsceneTrigger>();
        cutscene.cutsceneData = new TextAsset("ACTION_WAIT 0") { name = name };
        return cutscene;
    }

    /// <summary>Whether the cutscene's runner has started its script.</summary>
    protected bool Ran(string name) { return log.Exists(l => l.StartsWith("Cutscene " + name + "\n")); }

    /// <summary>The puzzle's object as a level holds it: a trigger, the turn loop's AudioSource and the script.</summary>
    protected static T Puzzle<T>(string name, float x) where T : MonoBehaviour
    {
        GameObject go = new GameObject(name, typeof(AudioSource));
        go.transform.position = new Vector3(x, 0f, 0f);
        go.AddComponent<BoxCollider>().isTrigger = true;
        return go.AddComponent<T>();
    }

    protected static GameObject Disc(string name) { return new GameObject(name, typeof(tk2dSprite), typeof(Renderer)); }

    /// <summary>The player comes to the puzzle and opens it with Activate.</summary>
    protected static void Open(MonoBehaviour puzzle)
    {
        Enter(puzzle);
        Tap(KeyCode.Space);
        Host.RunSeconds(1.1f);
        Assert.False(PlayerMovement.controlsEnabled);
    }

    /// <summary>Taps the keys, each followed by time for its move; the solved puzzle closes and runs its cutscene.</summary>
    protected void Solve(MonoBehaviour puzzle, string cutscene, params KeyCode[] keys)
    {
        foreach (KeyCode key in keys)
        {
            Tap(key);
            Host.RunSeconds(0.6f);
        }
        Assert.False(Ran(cutscene));
        Host.RunSeconds(2.1f);
        Assert.True(Ran(cutscene));
        Assert.True(PlayerMovement.controlsEnabled);
        Assert.False(puzzle.GetComponent<Collider>().enabled);
    }

    // TEMPORARY until the physics stand-in sends trigger messages.
    protected static void Enter(Component target, string message = "OnTriggerEnter")
    {
        MethodInfo m = target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        m.Invoke(target, new object[] { GameMaster.player.GetComponent<Collider>() });
    }
}
