using UnityEngine;
using Xunit;

/// <summary>Levels with the hero, the puzzles it walks into and the cutscene objects they run.</summary>
public abstract class PuzzleScene : Level
{
    /// <summary>A cutscene object as a level holds it, with a short script; its runner logs the script's name.</summary>
    protected static CutsceneTrigger Cutscene(string name, string script = "ACTION_WAIT 0")
    {
        GameObject go = new GameObject(name);
        go.AddComponent<BoxCollider>().isTrigger = true;
        CutsceneTrigger cutscene = go.AddComponent<CutsceneTrigger>();
        cutscene.cutsceneData = new TextAsset(script) { name = name };
        return cutscene;
    }

    /// <summary>Whether the cutscene's runner has started its script.</summary>
    protected bool Ran(string name) { return log.Exists(l => l.StartsWith("Cutscene " + name + "\n")); }

    /// <summary>A puzzle's trigger volume around x, with the turn or slide loop's AudioSource.</summary>
    protected static T Puzzle<T>(float x) where T : MonoBehaviour
    {
        T puzzle = Trigger<T>(x - 1f, 0f, x + 1f, 2f);
        puzzle.gameObject.AddComponent<AudioSource>();
        return puzzle;
    }

    protected static GameObject Disc(string name) { return new GameObject(name, typeof(tk2dSprite), typeof(Renderer)); }

    /// <summary>The hero walks to the puzzle at x and opens it with Activate.</summary>
    protected static void Open(float x)
    {
        WalkTo(x);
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
}
