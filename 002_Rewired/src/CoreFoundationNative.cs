/*
 * Binds the CoreFoundation calls and data symbols the plug-in needs, and wraps the few that need
 * managed help. Exported data is found through NativeLibrary on each property read. The CFNumber
 * readers pass a stack local's address to CFNumberGetValue. CfStringKey owns one CFString from its
 * constructor until Dispose. CoreFoundationIndex and CoreFoundationTypeId hold one field each, so
 * they marshal as a signed 64-bit integer and a pointer-sized unsigned integer and can appear
 * directly in the import signatures. Whatever a Create function returns is owned by the caller and
 * must end in CFRelease.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// The CoreFoundation calls the plug-in makes, with the framework's data symbols. CFIndex is
/// CoreFoundationIndex and CFTypeID is CoreFoundationTypeId.
/// </summary>
internal static class CoreFoundationNative
{
	/// <summary>
	/// An absolute framework path, so the imports and exports below resolve only on macOS.
	/// </summary>
	public const string CoreFoundationLibrary = "/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation";

	public const int kCFNumberSInt32Type = 3;
	public const int kCFNumberSInt64Type = 4;
	public const int kCFNumberIntType = 9;

	// The default allocator is NULL.
	public static readonly IntPtr kCFAllocatorDefault = IntPtr.Zero;

	// kCFRunLoopDefaultMode is an exported CFStringRef variable; the callback tables are exported structs.
	public static IntPtr kCFRunLoopDefaultMode { get { return Marshal.ReadIntPtr(GetExport("kCFRunLoopDefaultMode")); } }
	/// <summary>
	/// The Create functions take a callback table by address, so the export's own address is
	/// returned as is, while kCFRunLoopDefaultMode must be read through to reach the string it
	/// points at.
	/// </summary>
	public static IntPtr kCFTypeArrayCallBacks { get { return GetExport("kCFTypeArrayCallBacks"); } }
	public static IntPtr kCFTypeDictionaryKeyCallBacks { get { return GetExport("kCFTypeDictionaryKeyCallBacks"); } }
	public static IntPtr kCFTypeDictionaryValueCallBacks { get { return GetExport("kCFTypeDictionaryValueCallBacks"); } }

	/// <summary>
	/// The library is loaded by its path for this assembly. Where that path does not load, the
	/// assembly's load context raises ResolvingUnmanagedDll; the DllImport resolver is not asked.
	/// </summary>
	private static IntPtr GetExport(string name)
	{
		// NativeLibrary.Load throws DllNotFoundException when the library cannot be loaded, and
		// GetExport throws EntryPointNotFoundException for a missing symbol; both run again on
		// every property read.
		return NativeLibrary.GetExport(NativeLibrary.Load(CoreFoundationLibrary, typeof(CoreFoundationNative).Assembly, null), name);
	}

	/// <summary>
	/// Compare the result with CFArrayGetTypeID, CFNumberGetTypeID, CFBooleanGetTypeID or
	/// CfStringKey.CFStringGetTypeID to learn which reader fits an untyped CFTypeRef.
	/// </summary>
	[DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
	public static extern CoreFoundationTypeId CFGetTypeID(IntPtr cf);
	[DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
	public static extern IntPtr CFRetain(IntPtr cf);
	[DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
	public static extern void CFRelease(IntPtr cf);
	[DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
	public static extern IntPtr CFRunLoopGetCurrent();
	/// <summary>
	/// With kCFTypeArrayCallBacks the array retains each appended value and releases it when the
	/// array is freed, so the caller may release its own reference after CFArrayAppendValue.
	/// </summary>
	[DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
	public static extern IntPtr CFArrayCreateMutable(IntPtr allocator, CoreFoundationIndex capacity, IntPtr callBacks);
	[DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
	public static extern void CFArrayAppendValue(IntPtr theArray, IntPtr value);
	[DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
	public static extern CoreFoundationIndex CFArrayGetCount(IntPtr theArray);
	[DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
	public static extern CoreFoundationTypeId CFArrayGetTypeID();
	[DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
	public static extern IntPtr CFArrayGetValueAtIndex(IntPtr theArray, CoreFoundationIndex idx);
	/// <summary>
	/// With the kCFType key and value callbacks both key and value are retained, and
	/// CFDictionarySetValue replaces the value of a key already present.
	/// </summary>
	[DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
	public static extern IntPtr CFDictionaryCreateMutable(IntPtr allocator, CoreFoundationIndex capacity, IntPtr keyCallBacks, IntPtr valueCallBacks);
	[DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
	public static extern void CFDictionarySetValue(IntPtr theDict, IntPtr key, IntPtr value);
	/// <summary>
	/// The result is not retained for the caller and is NULL for an absent key, so CFRetain it to
	/// keep it beyond the dictionary's life.
	/// </summary>
	[DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
	public static extern IntPtr CFDictionaryGetValue(IntPtr theDict, IntPtr key);
	/// <summary>
	/// CF's Boolean is one byte, so U1 reads that byte instead of the default four-byte BOOL.
	/// </summary>
	[DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
	[return: MarshalAs(UnmanagedType.U1)]
	public static extern bool CFDictionaryContainsKey(IntPtr theDict, IntPtr key);
	[DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
	public static extern CoreFoundationTypeId CFNumberGetTypeID();
	[DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
	public static extern CoreFoundationTypeId CFBooleanGetTypeID();
	[DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
	[return: MarshalAs(UnmanagedType.U1)]
	public static extern bool CFBooleanGetValue(IntPtr boolean);
	// CFNumberType is a CFIndex.
	[DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
	public static extern IntPtr CFNumberCreate(IntPtr allocator, nint theType, IntPtr valuePtr);
	[DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
	public static extern CoreFoundationIndex CFNumberGetByteSize(IntPtr number);
	/// <summary>
	/// Returns false when the conversion loses precision or is out of range, though CF still writes
	/// its converted value.
	/// </summary>
	[DllImport(CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
	[return: MarshalAs(UnmanagedType.U1)]
	public static extern bool CFNumberGetValue(IntPtr number, nint theType, IntPtr valuePtr);

	public static unsafe int CFNumberGetInt32(IntPtr number)
	{
		int value = 0;
		// A local does not move under the GC, so its address can be passed without fixed; the
		// initial 0 is returned if nothing is written.
		CFNumberGetValue(number, kCFNumberSInt32Type, (IntPtr)(&value));
		return value;
	}

	public static unsafe long CFNumberGetInt64(IntPtr number)
	{
		long value = 0;
		CFNumberGetValue(number, kCFNumberSInt64Type, (IntPtr)(&value));
		return value;
	}

	/// <summary>
	/// The cast is unchecked: -1 from CFNumberGetInt32 becomes 4294967295, while 0 to 2147483647
	/// pass through unchanged.
	/// </summary>
	public static uint CFNumberGetUInt32(IntPtr number)
	{
		return (uint)CFNumberGetInt32(number);
	}
}

/// <summary>
/// A CFString made from a managed string, released by Dispose. It converts to its CFStringRef.
/// </summary>
internal sealed class CfStringKey : IDisposable
{
	private const uint kCFStringEncodingUTF8 = 0x08000100;

	private IntPtr handle;
	private readonly string value;

	public CfStringKey(string value)
	{
		this.value = value;
		// Under the Create rule this key owns the reference until Dispose. A NULL result on
		// failure leaves handle zero, which Dispose skips.
		handle = CFStringCreateWithCString(CoreFoundationNative.kCFAllocatorDefault, value, kCFStringEncodingUTF8);
	}

	public IntPtr Handle { get { return handle; } }

	public string Value { get { return value; } }

	public void Dispose()
	{
		// Clearing handle after the release makes a second Dispose do nothing, and Handle and the
		// IntPtr conversion give zero afterwards.
		if (handle == IntPtr.Zero) return;
		CoreFoundationNative.CFRelease(handle);
		handle = IntPtr.Zero;
	}

	public static implicit operator IntPtr(CfStringKey key)
	{
		return key.handle;
	}

	/// <summary>
	/// The characters of a CFString; a NULL string gives an empty one.
	/// </summary>
	public static unsafe string ToManagedString(IntPtr str)
	{
		if (str == IntPtr.Zero) return string.Empty;
		// CFStringGetLength counts UTF-16 units, the same units CFStringGetCharacters copies. A
		// string of length 5 gives a 5-element array and the range (0, 5).
		char[] chars = new char[(long)CFStringGetLength(str)];
		// Pins the array so the GC cannot move it while CF writes into it.
		fixed (char* buffer = chars)
		{
			CFStringGetCharacters(str, new CFRange(0, chars.Length), (IntPtr)buffer);
		}
		return new string(chars);
	}

	[DllImport(CoreFoundationNative.CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
	public static extern CoreFoundationTypeId CFStringGetTypeID();
	[DllImport(CoreFoundationNative.CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
	private static extern IntPtr CFStringCreateWithCString(IntPtr allocator, [MarshalAs(UnmanagedType.LPUTF8Str)] string cStr, uint encoding);
	[DllImport(CoreFoundationNative.CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
	private static extern CoreFoundationIndex CFStringGetLength(IntPtr theString);
	[DllImport(CoreFoundationNative.CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
	private static extern void CFStringGetCharacters(IntPtr theString, CFRange range, IntPtr buffer);

	/// <summary>
	/// Mirrors CF's CFRange of two CFIndex values; nint has the same width on macOS, so the struct
	/// passes by value in CF's layout.
	/// </summary>
	private struct CFRange
	{
		public nint location;
		public nint length;

		public CFRange(nint location, nint length)
		{
			this.location = location;
			this.length = length;
		}
	}
}

/// <summary>
/// A CFIndex (a signed 64-bit count or index).
/// </summary>
internal struct CoreFoundationIndex
{
	private long value;

	public static explicit operator CoreFoundationIndex(long value)
	{
		CoreFoundationIndex index;
		index.value = value;
		return index;
	}

	public static explicit operator long(CoreFoundationIndex index)
	{
		return index.value;
	}
}

/// <summary>
/// A CFTypeID, as CFGetTypeID and the ...GetTypeID functions return it.
/// </summary>
internal struct CoreFoundationTypeId
{
	private nuint value;

	public static explicit operator int(CoreFoundationTypeId typeId)
	{
		// The int cast is unchecked, so an ID above int.MaxValue wraps to a negative number.
		return (int)typeId.value;
	}

	public static bool operator ==(CoreFoundationTypeId a, CoreFoundationTypeId b)
	{
		return a.value == b.value;
	}

	public static bool operator !=(CoreFoundationTypeId a, CoreFoundationTypeId b)
	{
		return a.value != b.value;
	}

	public override bool Equals(object obj)
	{
		return obj is CoreFoundationTypeId && ((CoreFoundationTypeId)obj).value == value;
	}

	public override int GetHashCode()
	{
		return value.GetHashCode();
	}
}
