// Stand-in for the Rewired core's controllers: ControllerType, Controller, Keyboard and Joystick.
using System;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType { Keyboard = 0, Mouse = 1, Joystick = 2, Custom = 20 }

    public partial class Controller
    {
        public ControllerType type { get; internal set; }
        public Guid hardwareTypeGuid { get; internal set; }
        public string name { get; internal set; }

        /// <summary>Whether an element mapped to the action is pressed now; actionId indexes InputManager.actions.</summary>
        internal virtual bool GetActionButton(int actionId) { return false; }
    }

    public sealed class Keyboard : Controller
    {
        internal KeyCode[] keys;

        internal Keyboard(KeyCode[] keys)
        {
            type = ControllerType.Keyboard;
            name = "Keyboard";
            this.keys = keys;
        }

        public bool GetKeyDown(KeyCode keyCode) { return Input.GetKeyDown(keyCode); }

        internal override bool GetActionButton(int actionId) { return Input.GetKey(keys[actionId]); }
    }

    public class Joystick : Controller
    {
        public Joystick() { type = ControllerType.Joystick; }

        /// <summary>Overridden by joysticks that can vibrate.</summary>
        public virtual void SetVibration(int motorIndex, float motorLevel, float duration) { }
    }
}
