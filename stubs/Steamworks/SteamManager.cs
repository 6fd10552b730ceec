// Stand-in for the usual Steamworks.NET SteamManager script: it starts the Steam API once, keeps it across scenes and runs its callbacks each frame.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    static SteamManager instance;
    bool initialized;

    /// <summary>True once SteamAPI.Init has succeeded, while the manager lives.</summary>
    public static bool Initialized { get { return instance != null && instance.initialized; } }

    void Awake()
    {
        // One manager for the whole run: a copy in a later scene removes itself.
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        initialized = SteamAPI.Init();
        if (!initialized) Debug.LogError("SteamAPI.Init failed: no Steam client knows this app id, so stats and achievements are not sent.");
    }

    void Update()
    {
        if (initialized) SteamAPI.RunCallbacks();
    }

    void OnDestroy()
    {
        if (instance != this) return;
        instance = null;
        if (initialized) SteamAPI.Shutdown();
    }
}
