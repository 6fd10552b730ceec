// Stands in for the Rewired core: the configuration a platform plug-in is initialized with.
using Rewired.Interfaces;

namespace Rewired.Data
{
	public sealed class ConfigVars : IConfigVars_Internal
	{
		public UpdateLoopType updateLoop = UpdateLoopType.Update;
		// Lets the plug-in look for a HID driver for each device.
		public bool useEnhancedDeviceSupport = true;

		public bool GetPlatformVar_useEnhancedDeviceSupport()
		{
			return useEnhancedDeviceSupport;
		}
	}
}
