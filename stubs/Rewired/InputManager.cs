// Stand-in for the Rewired core's InputManager: the scene object that carries the game's input data and starts ReInput.
using UnityEngine;

namespace Rewired
{
    public partial class InputManager : MonoBehaviour
    {
        /// <summary>The game's actions, by id.</summary>
        public string[] actions = { "Up", "Down", "Left", "Right", "Activate", "Song1", "Song2", "Song3", "Escape", "Inventory" };

        /// <summary>The keyboard map: the key of each action, as InputMaster's defaults.</summary>
        public KeyCode[] keyboardMap =
        {
            KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.Space,
            KeyCode.Q, KeyCode.W, KeyCode.E, KeyCode.Escape, KeyCode.I
        };

        partial void InitializePlatform();
        partial void UpdatePlatform();
        partial void DestroyPlatform();

        void Awake()
        {
            // Like Rewired's own manager, a second one in a later scene removes itself.
            if (ReInput.isReady)
            {
                Destroy(gameObject);
                return;
            }
            DontDestroyOnLoad(gameObject);
            ReInput.Initialize(this);
            InitializePlatform();
        }

        void Update()
        {
            UpdatePlatform();
            ReInput.Update();
        }

        void OnDestroy()
        {
            if (!ReInput.IsManager(this)) return;
            DestroyPlatform();
            ReInput.Shutdown();
        }
    }
}
