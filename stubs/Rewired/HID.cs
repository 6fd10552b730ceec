// Stands in for the Rewired core's HID driver types. It holds no driver: FindDriverId finds none for any device, so a plug-in's driver path compiles but is not taken.
using System;
using System.Runtime.InteropServices;

namespace Rewired.HID
{
	public enum DeviceConnectionType
	{
		None,
		Usb,
		Bluetooth
	}

	// An output report in native memory; its first byte is the report id.
	public struct OutputReport
	{
		public byte reportId;
		public IntPtr buffer;
		public int reportLength;

		public bool IsValid { get { return buffer != IntPtr.Zero && reportLength > 0; } }
	}

	/// <summary>
	/// Writes output reports given as bytes through a device's report writer.
	/// </summary>
	public sealed class HidOutputReportHandler : IDisposable
	{
		private Func<OutputReport, bool> writer;

		public HidOutputReportHandler(Func<OutputReport, bool> writer)
		{
			this.writer = writer;
		}

		public bool WriteReport(byte[] report)
		{
			if (writer == null || report == null || report.Length == 0) return false;
			OutputReport output;
			output.reportId = report[0];
			output.buffer = Marshal.AllocHGlobal(report.Length);
			output.reportLength = report.Length;
			Marshal.Copy(report, 0, output.buffer, report.Length);
			bool written = writer(output);
			Marshal.FreeHGlobal(output.buffer);
			return written;
		}

		public void Dispose()
		{
			writer = null;
		}
	}

	// Where a driver found an element in its reports.
	public sealed class HIDElementInfo
	{
		public ushort usagePage;
		public ushort usage;
		public int dataIndex;
		public int bitSize;
		public int logicalMin;
		public int logicalMax;
		public int physicalMin;
		public int physicalMax;
		public int units;
		public int unitsExp;
	}

	public sealed class HIDButton
	{
		public bool rawValue;
		public double timestamp;
	}

	public sealed class HIDAxis
	{
		public int reportId;
		public int rawValue;
		public HIDElementInfo hidInfo;
	}

	public sealed class HIDHat
	{
		public int reportId;
		public int rawValue;
		public HIDElementInfo hidInfo;
	}

	public abstract class HIDAccelerometer
	{
	}

	public abstract class HIDGyroscope
	{
		public abstract void Update(UpdateLoopType updateLoop);
	}

	public abstract class HIDTouchpad
	{
	}
}

namespace Rewired.HID.Drivers
{
	/// <summary>
	/// A driver that parses one device model's input reports into buttons, axes and hats.
	/// </summary>
	public abstract class HIDDeviceDriver : IDisposable
	{
		public HIDButton[] buttons = new HIDButton[0];
		public HIDAxis[] axes = new HIDAxis[0];
		public HIDHat[] hats = new HIDHat[0];
		public HIDAccelerometer[] accelerometers = new HIDAccelerometer[0];
		public HIDGyroscope[] gyroscopes = new HIDGyroscope[0];
		public HIDTouchpad[] touchpads = new HIDTouchpad[0];

		public int ButtonCount { get { return buttons.Length; } }
		public int AxisCount { get { return axes.Length; } }
		public int HatCount { get { return hats.Length; } }
		public int AccelerometerCount { get { return accelerometers.Length; } }
		public int GyroscopeCount { get { return gyroscopes.Length; } }
		public int TouchpadCount { get { return touchpads.Length; } }
		public abstract int VibrationMotorCount { get; }

		public abstract Controller.Extension CreateControllerExtension();
		public abstract void ParseInputReport(IntPtr report, int length, double timestamp);
		public abstract void Update(UpdateLoopType updateLoop);
		public abstract void Dispose();

		// The id of the driver for a device model, or -1: this stand-in has no drivers.
		public static int FindDriverId(int vendorId, int productId)
		{
			return -1;
		}

		// The driver with this id, or null: this stand-in has no drivers.
		public static HIDDeviceDriver GetDriver(int driverId, InitArgs args)
		{
			return null;
		}

		// What a driver is made with; with no drivers, nothing reads it.
		public sealed class InitArgs
		{
			public InitArgs(UpdateLoopType updateLoop, DeviceConnectionType connectionType, int axisMax, int axisMin, int hatCentered, int hatStep, int maxInputReportSize, int maxOutputReportSize, Func<OutputReport, bool> writeOutputReport, Func<byte[], bool> writeReport)
			{
			}
		}
	}
}
