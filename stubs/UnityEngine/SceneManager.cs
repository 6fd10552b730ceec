// Stand-in for Unity's UnityEngine.SceneManagement (Scene, LoadSceneMode, SceneManager.sceneLoaded), UnityEngine.Events.UnityAction and AsyncOperation.
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Unity also defines Additive. Only Single exists here, and SetLoaded always reports Single.
    /// </summary>
    public enum LoadSceneMode { Single = 0 }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static Scene active;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return active; }

        internal static void Reset()
        {
            sceneLoaded = null;
            active = new Scene();
        }

        internal static void SetLoaded(string name)
        {
            active = new Scene { name = name };
            if (sceneLoaded != null) sceneLoaded(active, LoadSceneMode.Single);
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal string sceneName;

        internal AsyncOperation(string sceneName) { this.sceneName = sceneName; }

        public bool allowSceneActivation = true;
    }
}
