/*
 * Provides one lazily created platform initializer that builds the OSX joystick input manager and
 * creates element identifier tools. The manager is given ReInput's hardware-map lookup and
 * joystick-id allocator as delegates.
 */
namespace Rewired.InputManagers
{
	using Rewired;
	using Rewired.Data;
	using Rewired.Interfaces;
	using Rewired.Platforms;
	using Rewired.Utils;
	using System;
	using System.Runtime.CompilerServices;

	[CustomClassObfuscation(renamePrivateMembers=true, renamePubIntMembers=false), CustomObfuscation(rename=false)]
	internal class Initializer : PlatformInitializer
	{
		private static PlatformInitializer instance;

		public static PlatformInitializer GetPlatformInitializer()
		{
			if (instance == null)
			{
				instance = new Initializer();
			}
			return instance;
		}

		public override object Initialize(IConfigVars_Internal configVars)
		{
			// Returns null on every non-OSX platform, so no manager is created there.
			if (UnityTools.platform == Platform.OSX)
			{
				return new global::JoystickInputManager((ConfigVars) configVars, new Func<BridgedControllerHWInfo, HardwareJoystickMap_InputManager>(ReInput.GetHardwareJoystickMap_InputManager), new Func<int>(ReInput.GetNewJoystickId));
			}
			return null;
		}

		public override IElementIdentifierTool CreateTool(string inputSourceString)
		{
			// inputSourceString is ignored, and each call makes a new tool.
			return new global::OSXElementIdentifierTool();
		}
	}
}
