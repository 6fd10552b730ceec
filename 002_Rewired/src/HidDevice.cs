using System;
using Rewired;

/// <summary>
/// Base of the joysticks that JoystickManager builds over one IoKitHidDevice. JoystickFactory reads
/// the device's elements and JoystickDriver reads it through a HID driver. The identity members
/// forward to the device, and disposing the joystick disposes the device.
/// </summary>
internal abstract class HidDevice : IDisposable, IHidDevice, IJoystick
{
	protected IoKitHidDevice device;
	private bool disposed;

	protected HidDevice(IoKitHidDevice device)
	{
		this.device = device;
	}

	public int Index { get { return device.LogicalDeviceIndex; } }
	public string DisplayName { get { return device.Product; } }
	public string ProductName { get { return device.Product; } }
	public string Manufacturer { get { return device.Manufacturer; } }
	public string SerialNumber { get { return device.SerialNumber; } }
	public int VendorId { get { return device.VendorId; } }
	public int ProductId { get { return device.ProductId; } }
	public long Version { get { return device.VersionNumber; } }
	public long Flags { get { return (long)device.ControllerType; } }
	public Guid InstanceGuid { get { return device.InstanceGuid; } }
	public Controller.Extension Extension { get { return device.ControllerExtension; } }

	public virtual bool IsAvailable { get { return !disposed; } }

	public virtual bool HasActiveElements { get { return !disposed && device.HasElements; } }

	/// <summary>
	/// Strict matching asks for the same device instance; loose matching for the same model.
	/// </summary>
	public virtual bool Matches(HidDevice other, bool strict)
	{
		if (other == null) return false;
		if (strict) return other.InstanceGuid == InstanceGuid;
		return other.VendorId == VendorId && other.ProductId == ProductId && other.ProductName == ProductName;
	}

	public virtual void UpdateValueOfAllElements()
	{
	}

	public void Update()
	{
		Update(ReInput.currentUpdateLoop);
	}

	public virtual void Update(UpdateLoopType updateLoop)
	{
		device.Update(updateLoop);
	}

	public virtual void UpdateFinished()
	{
		device.UpdateFinished();
	}

	public void StartListening()
	{
		device.StartListening();
	}

	public abstract void SetElementChangedDelegate(IElementChangeListener listener);
	public abstract bool IsButtonPressureSensitive(int index);
	public abstract ElementGroup Group { get; }
	public abstract InputSource Source { get; }
	public abstract int ButtonCount { get; }
	public abstract int AxisCount { get; }
	public abstract int PovCount { get; }
	public abstract bool SupportsVibration { get; }
	// The number of vibration motors.
	public abstract int LocalMotorCount { get; }
	public abstract void SetVibration(int motorIndex, float motorLevel, bool stopOtherMotors);
	public abstract void StopVibration();

	public static int CompareDevices(HidDevice a, HidDevice b)
	{
		return IoKitHidDevice.CompareDevices(a.device, b.device);
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	protected virtual void Dispose(bool disposing)
	{
		if (disposed) return;
		if (disposing && device != null) device.Dispose();
		disposed = true;
	}
}

internal interface IHidDevice
{
}

internal interface IJoystick
{
}

internal interface IElementChangeListener
{
	void ElementValueChanged_XAxis(IJoystick joystick, int stickIndex, int rawValue);
	void ElementValueChanged_YAxis(IJoystick joystick, int stickIndex, int rawValue);
	void ElementValueChanged_OtherAxis(IJoystick joystick, int stickIndex, int axisIndex, int rawValue);
	void ElementValueChanged_Pov(IJoystick joystick, int stickIndex, int povIndex, int value);
	void ElementValueChanged_Button(IJoystick joystick, int buttonIndex, int value);
}

internal delegate void ElementValueChangedHandler(IJoystick joystick, int elementType, int stickIndex, int elementIndex, int value);
internal delegate void AttachedCallback();
internal delegate void DetachedCallback();

/// <summary>
/// How a joystick reads its device: from its elements (Native) or through a HID driver (Driver).
/// </summary>
internal enum ElementGroup
{
	Native,
	Driver
}

/// <summary>
/// The kind of virtual pad a device is: none, or a "GamePad-n" or "StreamingGamePad-n" pad.
/// </summary>
internal enum VirtualGamepadType
{
	Unset,
	Primary,
	Secondary
}
