using System;
using System.Reflection;
using UnityEngine;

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

    // TEMPORARY until the physics stand-in sends trigger messages.
    protected static void Enter(Component target, string message = "OnTriggerEnter")
    {
        MethodInfo m = target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        m.Invoke(target, new object[] { GameMaster.player.GetComponent<Collider>() });
    }
}
