// Stand-in for Steamworks.NET's SteamAPI, SteamUtils, SteamUserStats and callbacks: a local Steam client keeping stats and achievements in a file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Steamworks
{
    public enum EResult { k_EResultOK = 1, k_EResultInvalidParam = 8 }

    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value) { m_AppId = value; }
    }

    public struct CGameID
    {
        readonly ulong m_GameID;

        /// <summary>An app's game id is its app id, with the type and mod bits zero.</summary>
        public CGameID(AppId_t nAppID) { m_GameID = nAppID.m_AppId; }

        public static explicit operator ulong(CGameID id) { return id.m_GameID; }
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserStatsStored_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserAchievementStored_t
    {
        public ulong m_nGameID;
        public string m_rgchAchievementName;
        public uint m_nCurProgress;
        public uint m_nMaxProgress;
    }

    public sealed class Callback<T> where T : struct
    {
        public delegate void DispatchDelegate(T param);

        readonly DispatchDelegate func;

        Callback(DispatchDelegate func) { this.func = func; }

        /// <summary>Registers func for every later callback of type T, until SteamAPI.Shutdown.</summary>
        public static Callback<T> Create(DispatchDelegate func)
        {
            Callback<T> c = new Callback<T>(func);
            SteamAPI.callbacks.Add(c);
            return c;
        }

        internal void Dispatch(T data) { func(data); }
    }

    public static class SteamAPI
    {
        internal static uint appId;
        internal static List<object> callbacks = new List<object>();
        static List<Action> posted = new List<Action>();

        /// <summary>Succeeds when the app id is known: from the SteamAppId variable that Steam sets for a game it
        /// launches, or from steam_appid.txt in the working directory. It loads the user's stats.</summary>
        public static bool Init()
        {
            string id = Environment.GetEnvironmentVariable("SteamAppId");
            if (string.IsNullOrEmpty(id) && File.Exists("steam_appid.txt")) id = File.ReadAllText("steam_appid.txt").Trim();
            if (!uint.TryParse(id, out appId) || appId == 0) return false;
            SteamUserStats.Load();
            return true;
        }

        public static void Shutdown()
        {
            appId = 0;
            callbacks.Clear();
            posted.Clear();
        }

        /// <summary>Delivers the callbacks posted since the last call to every registered Callback of their type.</summary>
        public static void RunCallbacks()
        {
            Action[] now = posted.ToArray();
            posted.Clear();
            foreach (Action a in now) a();
        }

        internal static void Post<T>(T data) where T : struct
        {
            posted.Add(() =>
            {
                foreach (object c in callbacks.ToArray())
                    if (c is Callback<T> cb) cb.Dispatch(data);
            });
        }
    }

    public static class SteamUtils
    {
        public static AppId_t GetAppID() { return new AppId_t(SteamAPI.appId); }
    }

    /// <summary>Every stat and achievement name is known; one never set reads 0 or not achieved.</summary>
    public static class SteamUserStats
    {
        static Dictionary<string, int> stats = new Dictionary<string, int>();
        static HashSet<string> achieved = new HashSet<string>();
        static List<string> newlyAchieved = new List<string>();

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "steam_" + SteamAPI.appId + "_stats.txt"); } }

        internal static void Load()
        {
            stats.Clear();
            achieved.Clear();
            newlyAchieved.Clear();
            if (!File.Exists(FilePath)) return;
            foreach (string line in File.ReadAllLines(FilePath))
            {
                string[] parts = line.Split(' ');
                if (parts[0] == "stat") stats[parts[1]] = int.Parse(parts[2]);
                else if (parts[0] == "achievement") achieved.Add(parts[1]);
            }
        }

        public static bool RequestCurrentStats()
        {
            if (SteamAPI.appId == 0) return false;
            SteamAPI.Post(new UserStatsReceived_t { m_nGameID = SteamAPI.appId, m_eResult = EResult.k_EResultOK });
            return true;
        }

        public static bool GetStat(string pchName, out int pData)
        {
            stats.TryGetValue(pchName, out pData);
            return SteamAPI.appId != 0;
        }

        public static bool SetStat(string pchName, int nData)
        {
            stats[pchName] = nData;
            return SteamAPI.appId != 0;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = achieved.Contains(pchName);
            return SteamAPI.appId != 0;
        }

        public static bool SetAchievement(string pchName)
        {
            if (achieved.Add(pchName)) newlyAchieved.Add(pchName);
            return SteamAPI.appId != 0;
        }

        /// <summary>The local client holds no display names or descriptions.</summary>
        public static string GetAchievementDisplayAttribute(string pchName, string pchKey) { return ""; }

        /// <summary>Writes the file, then posts UserStatsStored_t and one UserAchievementStored_t per achievement set since the last store.</summary>
        public static bool StoreStats()
        {
            if (SteamAPI.appId == 0) return false;
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, int> s in stats) lines.Add("stat " + s.Key + " " + s.Value);
            foreach (string a in achieved) lines.Add("achievement " + a);
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, lines);
            SteamAPI.Post(new UserStatsStored_t { m_nGameID = SteamAPI.appId, m_eResult = EResult.k_EResultOK });
            foreach (string a in newlyAchieved)
                SteamAPI.Post(new UserAchievementStored_t { m_nGameID = SteamAPI.appId, m_rgchAchievementName = a });
            newlyAchieved.Clear();
            return true;
        }
    }
}
