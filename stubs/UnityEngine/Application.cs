// Stand-in for Unity's UnityEngine.Application: the platform the game runs as, the data folder, scene loading and Quit.
using System;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, LinuxPlayer = 13
    }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate = -1;

        /// <summary>Set by the host; PlayerPrefs and other saved files live here.</summary>
        public static string persistentDataPath = Environment.CurrentDirectory;

        [Obsolete("Use SceneManager.LoadScene")]
        public static void LoadLevel(string name) { Host.RequestLoad(name); }

        [Obsolete("Use SceneManager.LoadSceneAsync")]
        public static AsyncOperation LoadLevelAsync(string name) { return Host.RequestLoadAsync(name); }

        public static void Quit() { Host.quit = true; }
    }
}
