// Stand-in for the Rewired core's Player: the game's actions read from the keyboard and joysticks, and vibration.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    /// <summary>
    /// Samples every action at most once a frame, when first read: the keyboard's key for it, or'd
    /// with each listed joystick, swapping buffers so GetButtonDown is true only on the frame a
    /// press begins; vibration goes to every listed joystick.
    /// </summary>
    public class Player
    {
        bool[] current, previous;
        int updatedFrame = -1;

        public int id { get; private set; }
        public ControllerHelper controllers { get; private set; }

        internal Player(int id, int actionCount)
        {
            this.id = id;
            current = new bool[actionCount];
            previous = new bool[actionCount];
            controllers = new ControllerHelper();
        }

        /// <summary>Samples every action once a frame, so Down compares with the frame before.</summary>
        internal void Update()
        {
            if (updatedFrame == Time.frameCount) return;
            updatedFrame = Time.frameCount;
            bool[] swap = previous;
            previous = current;
            current = swap;
            for (int i = 0; i < current.Length; i++)
            {
                current[i] = controllers.Keyboard.GetActionButton(i);
                foreach (Joystick j in controllers.Joysticks) current[i] |= j.GetActionButton(i);
            }
        }

        int Action(string actionName)
        {
            int i = ReInput.ActionId(actionName);
            if (i < 0) Debug.LogError("Rewired: The Action \"" + actionName + "\" does not exist.");
            Update();
            return i;
        }

        public bool GetButton(string actionName) { int i = Action(actionName); return i >= 0 && current[i]; }
        public bool GetButtonDown(string actionName) { int i = Action(actionName); return i >= 0 && current[i] && !previous[i]; }

        public void SetVibration(int motorIndex, float motorLevel, float duration)
        {
            foreach (Joystick j in controllers.Joysticks) j.SetVibration(motorIndex, motorLevel, duration);
        }

        public sealed class ControllerHelper
        {
            internal List<Joystick> joysticks = new List<Joystick>();

            public Keyboard Keyboard { get { return ReInput.controllers.Keyboard; } }
            public IList<Joystick> Joysticks { get { return joysticks; } }

            /// <summary>The controller of this player that last had input, or null if none has.</summary>
            public Controller GetLastActiveController()
            {
                Controller c = ReInput.controllers.GetLastActiveController();
                return c == Keyboard || joysticks.Contains(c as Joystick) ? c : null;
            }
        }
    }
}
