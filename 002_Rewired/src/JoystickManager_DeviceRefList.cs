using System;
using System.Collections.Generic;

internal sealed partial class JoystickManager
{
	/// <summary>
	/// Gets the device refs of the connected IOHIDDevice services whose usage page and usage match.
	/// </summary>
	private unsafe List<IoKitHidDevice> GetDeviceRefList(uint usagePage, uint usage, bool requireLocationId)
	{
		IntPtr matching = IOKitApi.IOServiceMatching("IOHIDDevice");
		if (matching == IntPtr.Zero) return new List<IoKitHidDevice>();
		IntPtr number = CoreFoundationNative.CFNumberCreate(CoreFoundationNative.kCFAllocatorDefault, CoreFoundationNative.kCFNumberIntType, (IntPtr)(&usagePage));
		CoreFoundationNative.CFDictionarySetValue(matching, HidDeviceKeys.DeviceUsagePage, number);
		CoreFoundationNative.CFRelease(number);
		number = CoreFoundationNative.CFNumberCreate(CoreFoundationNative.kCFAllocatorDefault, CoreFoundationNative.kCFNumberIntType, (IntPtr)(&usage));
		CoreFoundationNative.CFDictionarySetValue(matching, HidDeviceKeys.DeviceUsage, number);
		CoreFoundationNative.CFRelease(number);
		// IOServiceGetMatchingServices takes over the dictionary.
		return GetDeviceRefList(matching, usagePage, usage, requireLocationId);
	}
}
