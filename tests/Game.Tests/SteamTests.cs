/*
 * Checks that achievement and tip unlocks issued by cutscene actions reach Steam's user stats once
 * Steam has delivered stats and achievements, and that nothing is stored when SteamAPI.Init fails.
 * RunCutscene wraps its lines in a repeatable CutsceneTrigger on a fresh level and runs it. The
 * helpers read achievements and int stats back through SteamUserStats.
 */
using System.IO;
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

public class SteamTests : Scene
{
    /// <summary>Loads a level holding a cutscene of these lines, runs it and lets two frames pass.</summary>
    void RunCutscene(params string[] lines)
    {
        LoadLevel(() =>
        {
            CutsceneTrigger cutscene = new GameObject("Cutscene").AddComponent<CutsceneTrigger>();
            cutscene.repeatable = true;
            cutscene.cutsceneData = new TextAsset(string.Join("\n", lines)) { name = "unlocks" };
        });
        Object.FindObjectOfType<CutsceneTrigger>().Run();
        Host.RunFrames(2);
    }

    static string[] Unlocks(string action, int from, int to)
    {
        // Unlocks("ACTION_UNLOCK_ACH", 8, 11) gives four lines, from "ACTION_UNLOCK_ACH 8" to
        // "ACTION_UNLOCK_ACH 11"; with to equal to from - 1 it gives none.
        return Enumerable.Range(from, to - from + 1).Select(i => action + " " + i).ToArray();
    }

    static bool Achieved(string name)
    {
        SteamUserStats.GetAchievement(name, out bool achieved);
        return achieved;
    }

    static int Stat(string name)
    {
        SteamUserStats.GetStat(name, out int value);
        return value;
    }

    [Fact]
    public void J31_UnlocksReachSteamOnceStatsAreReceived()
    {
        // Set before Boot so that Steam initialisation during Boot sees it.
        System.Environment.SetEnvironmentVariable("SteamAppId", "480");
        Boot();
        // The two frames let the stats-received message be logged before any unlock is sent.
        Host.RunFrames(2);
        Assert.Contains("Received stats and achievements from Steam\n", log);

        RunCutscene(Unlocks("ACTION_UNLOCK_ACH", 1, 1).Concat(Unlocks("ACTION_UNLOCK_ACH", 8, 11)).Concat(Unlocks("ACTION_UNLOCK_TIP", 1, 9)).ToArray());
        Assert.True(Achieved("ACH_LVL00") && Achieved("ACH_DIVA04"));
        // Achievement 12 and tip 10 are held back here, so the all-collected achievements must
        // still be unset.
        Assert.False(Achieved("ACH_LVL01") || Achieved("ACH_DIVA05") || Achieved("ACH_DIVAALL") || Achieved("ACH_TIPSALL"));
        Assert.Equal(1, Stat("TIP09"));
        Assert.Contains("Achievement 'ACH_DIVA04' unlocked!", log);

        RunCutscene("ACTION_UNLOCK_ACH 12", "ACTION_UNLOCK_TIP 10");
        Assert.True(Achieved("ACH_DIVAALL") && Achieved("ACH_TIPSALL"));
        Assert.Equal(1, Stat("TIPSALL"));
        Assert.Contains("StoreStats - success", log);

        // The next run reads the level flags back, so a later store keeps them.
        Restart();
        Host.RunFrames(2);
        RunCutscene("ACTION_UNLOCK_TIP 1");
        Assert.Equal(1, Stat("LVL00"));
        Assert.True(Achieved("ACH_LVL00"));
    }

    [Fact]
    public void J31_WithoutSteamNothingIsSent()
    {
        Boot();
        Host.RunFrames(2);
        RunCutscene("ACTION_UNLOCK_ACH 1", "ACTION_UNLOCK_TIP 1");
        Assert.Contains(log, l => l.StartsWith("Error: SteamAPI.Init failed"));
        Assert.DoesNotContain("StoreStats - success", log);
        // Nothing named steam_* is written to persistentDataPath when initialisation fails.
        Assert.Empty(Directory.GetFiles(Application.persistentDataPath, "steam_*"));
    }
}
