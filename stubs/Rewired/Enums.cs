// Stands in for the Rewired core: the enums that platform plug-ins and hardware maps use.
namespace Rewired
{
	// The update loop the core is running: Unity's Update, FixedUpdate or OnGUI.
	public enum UpdateLoopType
	{
		Update,
		FixedUpdate,
		OnGUI
	}

	// The source a joystick comes from; 3 is the macOS plug-in's own HID reading.
	public enum InputSource
	{
		OSX = 3
	}

	public enum ControlDeviceType
	{
	}

	// The platform a hardware map is written for.
	public enum InputPlatform
	{
		OSX = 7
	}

	public enum Pole
	{
		Positive,
		Negative
	}

	public enum AxisRange
	{
		Full,
		Positive,
		Negative
	}
}

namespace Rewired.Platforms
{
	public enum Platform
	{
		Unknown,
		OSX
	}

	// Which axis of a HID stick an OSX map element reads.
	public enum OSXAxis
	{
		None,
		X,
		Y,
		Other
	}
}

namespace Rewired.Data.Mapping
{
	public enum HardwareElementSourceTypeWithHat
	{
		Axis,
		Button,
		Hat
	}

	public enum AxisDirection
	{
		Vertical,
		Horizontal
	}

	public enum HatDirection
	{
		Up,
		UpRight,
		Right,
		DownRight,
		Down,
		DownLeft,
		Left,
		UpLeft
	}

	public enum HatType
	{
		Hat4Way,
		Hat8Way
	}
}
