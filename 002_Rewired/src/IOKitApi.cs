using System;
using System.Runtime.InteropServices;

/// <summary>
/// The IOKit registry calls the plug-in makes to list and identify HID services.
/// </summary>
internal static class IOKitApi
{
	private const string IOKitLibrary = "/System/Library/Frameworks/IOKit.framework/IOKit";

	[DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
	public static extern IntPtr IOServiceMatching([MarshalAs(UnmanagedType.LPUTF8Str)] string name);
	// Consumes one reference to the matching dictionary.
	[DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
	public static extern int IOServiceGetMatchingServices(uint mainPort, IntPtr matching, out uint existing);
	[DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
	public static extern uint IOIteratorNext(uint iterator);
	[DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
	public static extern int IOObjectRetain(uint obj);
	[DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
	public static extern int IOObjectRelease(uint obj);
	// boolean_t is an int.
	[DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
	public static extern bool IOObjectConformsTo(uint obj, [MarshalAs(UnmanagedType.LPUTF8Str)] string className);
}
