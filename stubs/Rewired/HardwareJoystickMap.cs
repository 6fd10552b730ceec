// Stands in for the Rewired core: hardware joystick maps, with the one gamepad map this game's input data holds.
using System;
using Rewired.Data.Mapping;
using Rewired.Platforms;

namespace Rewired.Data
{
	/// <summary>
	/// How a platform's joystick elements become the core's axes and buttons. Every gamepad gets the
	/// same layout; the gamepads the game tells apart by hardware type id also get its name and id.
	/// Others are unknown controllers, with an empty id.
	/// </summary>
	public sealed class HardwareJoystickMap_InputManager
	{
		private const int GamepadButtonCount = 16;

		private static readonly (int vendorId, int productId, string name, string guid)[] knownGamepads =
		{
			(0x045E, 0x028E, "Xbox 360 Controller", "d74a350e-fe8b-4e9e-bbcd-efff16d34115"),
			(0x045E, 0x02D1, "Xbox One Controller", "19002688-7406-4f4a-8340-8d25335406c8"),
			(0x054C, 0x0268, "Sony DualShock 3", "71dfe6c8-9e81-428f-a58e-c7e664b7fbed"),
			(0x054C, 0x05C4, "Sony DualShock 4", "cd9718bf-a87a-44bc-8716-60a0def28a9f"),
		};

		public HardwareJoystickMap.Platform map;
		public int axisCount;
		public int buttonCount;
		public string controllerName = "Unknown Controller";
		public Identifier hardwareMapIdentifier = new Identifier();
		public bool isUnknownController = true;

		public HardwareControllerMap_Game ToGameHardwareControllerMap()
		{
			return new HardwareControllerMap_Game();
		}

		public static HardwareJoystickMap_InputManager ForDevice(BridgedControllerHWInfo hardwareInfo)
		{
			HardwareJoystickMap.Platform_OSX_Base layout = GamepadLayout();
			HardwareJoystickMap_InputManager map = new HardwareJoystickMap_InputManager();
			map.map = layout;
			map.axisCount = layout.Axes_orig.Length;
			map.buttonCount = layout.Buttons_orig.Length;
			foreach (var gamepad in knownGamepads)
			{
				if (gamepad.vendorId != hardwareInfo.hw_vendorId || gamepad.productId != hardwareInfo.hw_productId) continue;
				map.controllerName = gamepad.name;
				map.hardwareMapIdentifier.guid = new Guid(gamepad.guid);
				map.isUnknownController = false;
			}
			return map;
		}

		/// <summary>
		/// Axes 0 and 1 are the first stick's X and Y (as HID reports them: down and right are
		/// positive), axes 2 and 3 its next two axes. Buttons 0 to 15 are the device's buttons, 16 to
		/// 19 the first hat's Up, Right, Down and Left.
		/// </summary>
		private static HardwareJoystickMap.Platform_OSX_Base GamepadLayout()
		{
			var layout = new HardwareJoystickMap.Platform_OSX_Base();
			layout.platform = InputPlatform.OSX;
			layout.Axes_orig = new[] { StickAxis(OSXAxis.X, 0), StickAxis(OSXAxis.Y, 0), StickAxis(OSXAxis.Other, 0), StickAxis(OSXAxis.Other, 1) };
			HatDirection[] hatDirections = { HatDirection.Up, HatDirection.Right, HatDirection.Down, HatDirection.Left };
			layout.Buttons_orig = new HardwareJoystickMap.Platform_OSX_Base.Button[GamepadButtonCount + hatDirections.Length];
			for (int i = 0; i < GamepadButtonCount; i++)
			{
				layout.Buttons_orig[i] = new HardwareJoystickMap.Platform_OSX_Base.Button();
				layout.Buttons_orig[i].sourceType = HardwareElementSourceTypeWithHat.Button;
				layout.Buttons_orig[i].sourceButton = i;
			}
			for (int i = 0; i < hatDirections.Length; i++)
			{
				var button = new HardwareJoystickMap.Platform_OSX_Base.Button();
				button.sourceType = HardwareElementSourceTypeWithHat.Hat;
				button.sourceHatDirection = hatDirections[i];
				button.sourceHatType = HatType.Hat4Way;
				layout.Buttons_orig[GamepadButtonCount + i] = button;
			}
			return layout;
		}

		private static HardwareJoystickMap.Platform_OSX_Base.Axis StickAxis(OSXAxis axis, int otherAxis)
		{
			var element = new HardwareJoystickMap.Platform_OSX_Base.Axis();
			element.sourceType = HardwareElementSourceTypeWithHat.Axis;
			element.sourceAxis = axis;
			element.sourceOtherAxis = otherAxis;
			return element;
		}

		public sealed class Identifier
		{
			public Guid guid;
		}
	}

	// The game side's view of a joystick's map. This core reads the joystick's type id and counts from its BridgedController instead.
	public sealed class HardwareControllerMap_Game
	{
	}
}

namespace Rewired.Data.Mapping
{
	public static class HardwareJoystickMap
	{
		public abstract class Platform
		{
			public InputPlatform platform;
		}

		// A map over the macOS plug-in's HID sticks, hats and buttons.
		public class Platform_OSX_Base : Platform
		{
			public Axis[] Axes_orig;
			public Button[] Buttons_orig;

			public sealed class Axis
			{
				public HardwareElementSourceTypeWithHat sourceType;
				public OSXAxis sourceAxis;
				public int sourceStick;
				public int sourceOtherAxis;
				public int sourceButton;
				public int sourceHat;
				public Pole buttonAxisContribution;
				public AxisDirection sourceHatDirection;
				public AxisRange sourceHatRange;
				public bool invert;
				public bool calibrateAxis;
				public float axisZero;
			}

			public sealed class Button
			{
				public HardwareElementSourceTypeWithHat sourceType;
				public bool ignoreIfButtonsActive;
				public int[] ignoreIfButtonsActiveButtons;
				public bool requireMultipleButtons;
				public int[] requiredButtons;
				public int sourceButton;
				public OSXAxis sourceAxis;
				public int sourceStick;
				public int sourceOtherAxis;
				public float axisDeadZone;
				public Pole sourceAxisPole;
				public int sourceHat;
				public HatDirection sourceHatDirection;
				public HatType sourceHatType;
			}
		}

		// A map over a HID driver's axes, buttons and hats; sourceType is 0 button, 1 axis, 2 hat.
		public class Platform_InternalDriver_Base : Platform
		{
			public Axis[] Axes_orig;
			public Button[] Buttons_orig;

			public sealed class Axis
			{
				public int sourceType;
				public int sourceAxis;
				public int sourceButton;
				public int sourceHat;
				public Pole buttonAxisContribution;
				public AxisDirection sourceHatDirection;
				public AxisRange sourceHatRange;
				public bool invert;
			}

			public sealed class Button
			{
				public int sourceType;
				public int sourceButton;
				public int sourceAxis;
				public int sourceHat;
				public float axisDeadZone;
				public Pole sourceAxisPole;
				public HatDirection sourceHatDirection;
				public HatType sourceHatType;
			}
		}
	}
}
