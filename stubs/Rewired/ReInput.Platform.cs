// Stands in for the Rewired core: the members of ReInput that platform plug-ins call.
using System;
using Rewired.Data;

namespace Rewired
{
	/// <summary>
	/// The core sets the clock, frame, update loop and focus values here each frame, before it
	/// updates the platform input manager.
	/// </summary>
	public static partial class ReInput
	{
		private static int nextJoystickId;
		private static bool hasFocus = true;

		public static ConfigVars configVars { get; internal set; } = new ConfigVars();
		public static UpdateLoopType currentUpdateLoop { get; internal set; }
		public static uint absFrame { get; internal set; }
		public static double realTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static bool applicationRunInBackground { get; internal set; }

		public static event Action<bool> ApplicationFocusChangedEvent;

		public static HardwareJoystickMap_InputManager GetHardwareJoystickMap_InputManager(BridgedControllerHWInfo hardwareInfo)
		{
			return HardwareJoystickMap_InputManager.ForDevice(hardwareInfo);
		}

		public static int GetNewJoystickId()
		{
			return nextJoystickId++;
		}

		// Input of every controller type is allowed while the application has focus.
		public static bool IsInputAllowed(ControllerType controllerType)
		{
			return hasFocus;
		}

		internal static void SetApplicationFocus(bool focus)
		{
			if (hasFocus == focus) return;
			hasFocus = focus;
			if (ApplicationFocusChangedEvent != null) ApplicationFocusChangedEvent(focus);
		}
	}
}
