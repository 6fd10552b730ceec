// Stands in for the Rewired core: what a platform input manager hands the core about its joysticks.
using System;
using Rewired.Data;
using Rewired.Interfaces;

namespace Rewired
{
	public partial class Controller
	{
		// What a HID driver adds to its controller.
		public class Extension
		{
		}
	}

	// A joystick's hardware, as the platform reads it.
	public class BridgedControllerHWInfo
	{
		public InputSource inputManagerSource;
		public InputSource inputSource;
		public ControlDeviceType deviceType;
		public string hardwareIdentifier;
		public int hardwareAxisCount;
		public int hardwareButtonCount;
		public int hardwareHatCount;
		public string hw_productName;
		public string hw_manufacturer;
		public string hw_serialNumber;
		public int hw_productId;
		public int hw_vendorId;
		public int hw_version;
		public bool hw_supportsVibration;
		public int hw_localVibrationMotorCount;
	}

	// A connected joystick: its hardware, its map and the platform joystick that reads it.
	public sealed class BridgedController : BridgedControllerHWInfo
	{
		public IInputManagerJoystick sourceJoystick;
		public HardwareControllerMap_Game gameHardwareMap;
		public string instanceName;
		public string productName;
		public bool isXInputDevice;
		public int axisCount;
		public int buttonCount;
		public bool[] isButtonPressureSensitive;
		public UnknownControllerHat[] unknownControllerHats;
		public Guid controllerTypeGuid;
		public Controller.Extension controllerExtension;
	}

	// The core's copy of one joystick's mapped values, which the platform fills each frame.
	public sealed class ControllerDataUpdater
	{
		public readonly int axisCount;
		public readonly int buttonCount;
		public readonly float[] axisValues;
		public readonly bool[] axisHasBeenPressedOSXLinux;
		public readonly float[] buttonPressureValues;
		public readonly bool[] buttonValues;
		public bool hasReceivedInput;

		public ControllerDataUpdater(int axisCount, int buttonCount)
		{
			this.axisCount = axisCount;
			this.buttonCount = buttonCount;
			axisValues = new float[axisCount];
			axisHasBeenPressedOSXLinux = new bool[axisCount];
			buttonPressureValues = new float[buttonCount];
			buttonValues = new bool[buttonCount];
		}
	}

	// Nothing in this stand-in listens for controller info updates, so the joystick is not kept.
	public sealed class UpdateControllerInfoEventArgs
	{
		public UpdateControllerInfoEventArgs(IInputManagerJoystick joystick)
		{
		}
	}

	public sealed class ControllerDisconnectedEventArgs
	{
		public readonly int rewiredId;

		public ControllerDisconnectedEventArgs(int rewiredId)
		{
			this.rewiredId = rewiredId;
		}
	}

	// A hat of an unknown controller as eight buttons. This core reads hats through its gamepad layout, so it keeps none of them.
	public sealed class UnknownControllerHat
	{
		public UnknownControllerHat(HatButtons buttons)
		{
		}

		public sealed class HatButtons
		{
			public HatButtons(int[] buttonIds)
			{
			}
		}
	}

	/// <summary>
	/// Button values kept once per update loop, so that each loop sees a press. A value set with a
	/// time goes to every loop; Current is the loop the core is running. A loop's effective value
	/// stays true until its frame ends once the button was down in that frame.
	/// </summary>
	public sealed class ButtonLoopSet
	{
		private readonly Loop[] loops;
		private int current;

		public ButtonLoopSet(UpdateLoopType updateLoop, int count)
		{
			loops = new Loop[3];
			for (int i = 0; i < loops.Length; i++) loops[i] = new Loop(count);
			current = (int)updateLoop;
		}

		public Loop Current { get { return loops[current]; } }

		public int Count { get { return loops.Length; } }

		public Loop this[int index] { get { return loops[index]; } }

		public void SetValue(int index, bool value, double timestamp)
		{
			for (int i = 0; i < loops.Length; i++) loops[i].SetValue(index, value);
		}

		public void SetUpdateLoop(UpdateLoopType updateLoop)
		{
			current = (int)updateLoop;
		}

		public sealed class Loop
		{
			public readonly bool[] effectiveValue;
			private readonly bool[] value;
			private readonly bool[] wasTrueThisFrame;

			public Loop(int count)
			{
				effectiveValue = new bool[count];
				value = new bool[count];
				wasTrueThisFrame = new bool[count];
			}

			public void SetValue(int index, bool value)
			{
				this.value[index] = value;
				if (value) wasTrueThisFrame[index] = true;
				effectiveValue[index] = value || wasTrueThisFrame[index];
			}

			public void ClearWasTrueThisFrame()
			{
				for (int i = 0; i < value.Length; i++)
				{
					wasTrueThisFrame[i] = false;
					effectiveValue[i] = value[i];
				}
			}
		}
	}
}
