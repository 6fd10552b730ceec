using System.Collections.Generic;

/// <summary>
/// Devices that report a joystick, gamepad or multi-axis usage but are no game controllers, by
/// vendor and product id: the 3D mice for design software. They are left out of the joystick list.
/// </summary>
internal static class ControllerDeviceFilter
{
	private static HashSet<uint> ignoredDevices;

	public static void EnsureInitialized()
	{
		if (ignoredDevices != null) return;
		ignoredDevices = new HashSet<uint>
		{
			Key(0x046D, 0xC626), // 3Dconnexion Space Navigator
			Key(0x046D, 0xC627), // 3Dconnexion Space Explorer
			Key(0x046D, 0xC628), // 3Dconnexion Space Navigator for Notebooks
			Key(0x046D, 0xC629), // 3Dconnexion SpacePilot Pro
			Key(0x046D, 0xC62B), // 3Dconnexion Space Mouse Pro
			Key(0x256F, 0xC62E), // 3Dconnexion SpaceMouse Wireless
			Key(0x256F, 0xC631), // 3Dconnexion SpaceMouse Pro Wireless
			Key(0x256F, 0xC633), // 3Dconnexion SpaceMouse Enterprise
			Key(0x256F, 0xC635), // 3Dconnexion SpaceMouse Compact
		};
	}

	public static bool IsDeviceIgnored(ushort vendorId, ushort productId)
	{
		return ignoredDevices.Contains(Key(vendorId, productId));
	}

	private static uint Key(int vendorId, int productId)
	{
		return (uint)(vendorId << 16 | productId);
	}
}
