// Stands in for the Rewired core: the members of ReInput that platform plug-ins call, and the joysticks they connect.
using System;
using Rewired.Data;
using UnityEngine;

namespace Rewired
{
	/// <summary>
	/// The core sets the clock, frame and update loop values here each frame, before it
	/// updates the platform input manager.
	/// </summary>
	public static partial class ReInput
	{
		private static int nextJoystickId;

		public static ConfigVars configVars { get; } = new ConfigVars();
		public static UpdateLoopType currentUpdateLoop { get; internal set; }
		public static uint absFrame { get; internal set; }
		public static double realTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static bool applicationRunInBackground { get; internal set; }

		// The host never changes the application's focus, so no handler is kept.
		public static event Action<bool> ApplicationFocusChangedEvent { add { } remove { } }

		public static HardwareJoystickMap_InputManager GetHardwareJoystickMap_InputManager(BridgedControllerHWInfo hardwareInfo)
		{
			return HardwareJoystickMap_InputManager.ForDevice(hardwareInfo);
		}

		public static int GetNewJoystickId()
		{
			return nextJoystickId++;
		}

		// The host never takes the application's focus away, so input of every controller type is allowed.
		public static bool IsInputAllowed(ControllerType controllerType)
		{
			return true;
		}

		// The engine's clock and frame for this frame.
		internal static void SetFrame()
		{
			absFrame = (uint)Time.frameCount;
			realTime = Time.realtimeSinceStartup;
			unscaledTime = Time.unscaledTime;
			currentUpdateLoop = UpdateLoopType.Update;
		}

		public sealed partial class ControllerHelper
		{
			// A platform joystick the core now has: it goes to the controllers and to player 0.
			internal void Connect(BridgedController controller, int[] buttonMap, int[] axisMap)
			{
				PlatformJoystick joystick = new PlatformJoystick(controller, buttonMap, axisMap);
				joysticks.Add(joystick);
				players.GetPlayer(0).controllers.joysticks.Add(joystick);
				Debug.Log("Rewired: joystick " + joystick.id + " connected: " + joystick.name);
			}

			internal void Disconnect(int rewiredId)
			{
				PlatformJoystick joystick = (PlatformJoystick)joysticks.Find(j => ((PlatformJoystick)j).id == rewiredId);
				if (joystick == null) return;
				joystick.isConnected = false;
				joysticks.Remove(joystick);
				foreach (Player player in players.players) player.controllers.joysticks.Remove(joystick);
				Debug.Log("Rewired: joystick " + rewiredId + " disconnected: " + joystick.name);
			}
		}
	}
}
