/*
 * Binds the ForceFeedback framework calls, the sequential structs they fill or read, and the
 * interfaces through which devices expose their motors. A device reference comes from
 * FFCreateDevice. Effects are created on that reference from a ForceFeedbackEffect and a type UUID
 * from EffectGuid, run with FFEffectStart and FFEffectStop, and released through the same device
 * before FFReleaseDevice. Every call reports an EffectResult, in which only Ok is named.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// The ForceFeedback framework calls the plug-in makes. Each returns an HRESULT.
/// </summary>
internal static class ForceFeedbackApi
{
	private const string ForceFeedbackLibrary = "/System/Library/Frameworks/ForceFeedback.framework/ForceFeedback";

	/// <summary>
	/// hidDevice is an io_service_t, a 32-bit Mach port, hence uint. FFIsForceFeedback gives Ok
	/// only when that device supports force feedback.
	/// </summary>
	[DllImport(ForceFeedbackLibrary, CallingConvention = CallingConvention.Cdecl)]
	public static extern EffectResult FFIsForceFeedback(uint hidDevice);
	/// <summary>
	/// On Ok the new reference is written back through ref, and it later goes to FFReleaseDevice.
	/// </summary>
	[DllImport(ForceFeedbackLibrary, CallingConvention = CallingConvention.Cdecl)]
	public static extern EffectResult FFCreateDevice(uint hidDevice, ref IntPtr pDeviceReference);
	[DllImport(ForceFeedbackLibrary, CallingConvention = CallingConvention.Cdecl)]
	public static extern EffectResult FFReleaseDevice(IntPtr deviceReference);
	[DllImport(ForceFeedbackLibrary, CallingConvention = CallingConvention.Cdecl)]
	public static extern EffectResult FFDeviceGetForceFeedbackCapabilities(IntPtr deviceReference, out ForceFeedbackCapabilities pFFCapabilities);
	/// <summary>
	/// Takes the address of an EscapeRequest, so the caller marshals the struct to unmanaged memory
	/// with dwSize set and keeps its buffers alive for the call.
	/// </summary>
	[DllImport(ForceFeedbackLibrary, CallingConvention = CallingConvention.Cdecl)]
	public static extern EffectResult FFDeviceEscape(IntPtr deviceReference, IntPtr pFFEffectEscape);
	/// <summary>
	/// The definition is passed by address, and the arrays and parameter block named by its pointer
	/// fields must stay valid during the call; the effect reference comes back through ref.
	/// </summary>
	[DllImport(ForceFeedbackLibrary, CallingConvention = CallingConvention.Cdecl)]
	public static extern EffectResult FFDeviceCreateEffect(IntPtr deviceReference, IntPtr uuidRef, ref ForceFeedbackEffect pEffectDefinition, ref IntPtr pEffectReference);
	[DllImport(ForceFeedbackLibrary, CallingConvention = CallingConvention.Cdecl)]
	public static extern EffectResult FFDeviceReleaseEffect(IntPtr deviceReference, IntPtr effectReference);
	[DllImport(ForceFeedbackLibrary, CallingConvention = CallingConvention.Cdecl)]
	public static extern EffectResult FFEffectStart(IntPtr effectReference, uint iterations, EffectStartFlags flags);
	[DllImport(ForceFeedbackLibrary, CallingConvention = CallingConvention.Cdecl)]
	public static extern EffectResult FFEffectStop(IntPtr effectReference);
	[DllImport(ForceFeedbackLibrary, CallingConvention = CallingConvention.Cdecl)]
	public static extern EffectResult FFEffectDownload(IntPtr effectReference);
	[DllImport(ForceFeedbackLibrary, CallingConvention = CallingConvention.Cdecl)]
	public static extern EffectResult FFEffectUnload(IntPtr effectReference);
}

internal static class EffectGuid
{
	// kFFEffectType_ConstantForce_ID, E559C460-C5CD-11D6-8A1C-00039353BD00.
	public static IntPtr ConstantForce
	{
		// CF returns one constant CFUUID for a given byte sequence, so repeated reads give the
		// same pointer and the result is not released.
		get { return CFUUIDGetConstantUUIDWithBytes(IntPtr.Zero, 0xE5, 0x59, 0xC4, 0x60, 0xC5, 0xCD, 0x11, 0xD6, 0x8A, 0x1C, 0x00, 0x03, 0x93, 0x53, 0xBD, 0x00); }
	}

	[DllImport(CoreFoundationNative.CoreFoundationLibrary, CallingConvention = CallingConvention.Cdecl)]
	private static extern IntPtr CFUUIDGetConstantUUIDWithBytes(IntPtr alloc, byte byte0, byte byte1, byte byte2, byte byte3, byte byte4, byte byte5, byte byte6, byte byte7, byte byte8, byte byte9, byte byte10, byte byte11, byte byte12, byte byte13, byte byte14, byte byte15);
}

// HRESULT; FF_OK is 0.
internal enum EffectResult
{
	Ok = 0
}

// FFEffectStartFlag.
internal enum EffectStartFlags : uint
{
	None = 0
}

/// <summary>
/// FFCAPABILITIES. The 360Controller driver sets numFfAxes to its motor count.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct ForceFeedbackCapabilities
{
	public uint ffSpecVer;
	public uint supportedEffects;
	public uint emulatedEffects;
	public uint subType;
	public uint numFfAxes;
	/// <summary>
	/// An inline 32-byte array keeps the struct blittable and puts the fields after it at the
	/// offsets the framework writes.
	/// </summary>
	public fixed byte ffAxes[32];
	public uint storageCapacity;
	public uint playbackCapacity;
	public uint firmwareVer;
	public uint hardwareVer;
	public uint driverVer;
}

/// <summary>
/// FFEFFECT.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct ForceFeedbackEffect
{
	/// <summary>
	/// Set to the struct's size before the effect is created.
	/// </summary>
	public uint dwSize;
	public uint dwFlags;
	public uint dwDuration;
	public uint dwSamplePeriod;
	public uint dwGain;
	public uint dwTriggerButton;
	public uint dwTriggerRepeatInterval;
	/// <summary>
	/// The number of entries in the arrays at rgdwAxes and rglDirection.
	/// </summary>
	public uint cAxes;
	public IntPtr rgdwAxes;
	public IntPtr rglDirection;
	public IntPtr lpEnvelope;
	/// <summary>
	/// The byte size of the block at lpvTypeSpecificParams, which is 4 for a ConstantForce.
	/// </summary>
	public uint cbTypeSpecificParams;
	public IntPtr lpvTypeSpecificParams;
	public uint dwStartDelay;
}

// FFCONSTANTFORCE.
[StructLayout(LayoutKind.Sequential)]
internal struct ConstantForce
{
	public int Magnitude;
}

/// <summary>
/// FFEFFESCAPE: dwSize, dwCommand, lpvInBuffer, cbInBuffer, lpvOutBuffer, cbOutBuffer.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct EscapeRequest
{
	public uint dwSize;
	public uint dwCommand;
	public IntPtr lpvInBuffer;
	public uint cbInBuffer;
	public IntPtr lpvOutBuffer;
	public uint cbOutBuffer;
}

/// <summary>
/// A device's vibration motors, updated once a frame.
/// </summary>
internal interface IForceFeedbackDevice : IDisposable
{
	int Length { get; }
	void Update();
}

internal interface IVibrationDevice
{
	void SetVibration(int motorIndex, float level, bool stopOtherMotors);
	void StopVibration();
}
