// Stand-in for the Rewired core's ReInput: the players and controllers that the InputManager sets up.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public static partial class ReInput
    {
        static InputManager manager;

        public static bool isReady { get { return manager != null; } }
        public static PlayerHelper players { get; private set; }
        public static ControllerHelper controllers { get; private set; }

        internal static void Initialize(InputManager inputManager)
        {
            manager = inputManager;
            controllers = new ControllerHelper(new Keyboard(inputManager.keyboardMap));
            players = new PlayerHelper();
            // Only player 0 exists here; Rewired also makes its System player and every configured
            // player.
            players.players.Add(new Player(0, inputManager.actions.Length));
        }

        internal static bool IsManager(InputManager inputManager) { return manager == inputManager; }

        internal static void Shutdown() { manager = null; }

        internal static int ActionId(string actionName) { return System.Array.IndexOf(manager.actions, actionName); }

        /// <summary>Once a frame: the players sample their actions and the last active controller is noted.</summary>
        internal static void Update()
        {
            // Only key presses mark a controller active here, always the keyboard; Rewired also
            // counts joysticks and the mouse.
            if (Input.anyKeyDown) controllers.lastActive = controllers.Keyboard;
            foreach (Player p in players.players) p.Update();
        }

        public sealed class PlayerHelper
        {
            internal List<Player> players = new List<Player>();

            public Player GetPlayer(int playerId)
            {
                foreach (Player p in players) if (p.id == playerId) return p;
                return null;
            }
        }

        public sealed partial class ControllerHelper
        {
            internal Controller lastActive;
            internal List<Joystick> joysticks = new List<Joystick>();

            internal ControllerHelper(Keyboard keyboard) { Keyboard = keyboard; }

            public Keyboard Keyboard { get; private set; }
            public IList<Joystick> Joysticks { get { return joysticks; } }

            public Controller GetLastActiveController() { return lastActive; }
        }
    }
}
