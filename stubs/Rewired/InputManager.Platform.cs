// Stands in for the Rewired core: the InputManager's platform side, which loads the macOS plug-in on OSX and reads its joysticks.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Loader;
using Rewired.Platforms;
using Rewired.Utils;
using UnityEngine;

[assembly: InternalsVisibleTo("Game.Tests")]

namespace Rewired
{
	public partial class InputManager
	{
		private const string FrameworksPath = "/System/Library/Frameworks/";
		private static bool frameworksMapped;

		/// <summary>
		/// The joystick map for gamepads, by action: the button of the gamepad layout (0-15 the pad's
		/// buttons, 16-19 its hat's Up, Right, Down and Left) ...
		/// </summary>
		public int[] joystickButtonMap = { 16, 18, 19, 17, 0, 2, 3, 1, 7, 6 };
		/// <summary>
		/// ... and the first stick's direction: axis index + 1, negative for the left or up side
		/// (HID reports down and right as positive), 0 for none.
		/// </summary>
		public int[] joystickAxisMap = { -2, 2, -1, 1, 0, 0, 0, 0, 0, 0 };

		internal PlatformInitializer platformInitializer;
		internal PlatformInputManager platformInputManager;
		private Action<int, ControllerDataUpdater> readJoystick;

		partial void InitializePlatform()
		{
			if (UnityTools.platform != Platform.OSX) return;
			// The core loads its platform assemblies by name and asks each for its initializer.
			Assembly plugin = Assembly.Load("Rewired_OSX");
			MapFrameworks(plugin);
			platformInitializer = (PlatformInitializer)plugin.GetType("Rewired.Utils.Platforms.OSX.Main").GetMethod("GetPlatformInitializer").Invoke(null, null);
			platformInputManager = platformInitializer.Initialize(ReInput.configVars) as PlatformInputManager;
			if (platformInputManager == null) return;
			platformInputManager._DeviceConnectedEvent = c => ReInput.controllers.Connect(c, joystickButtonMap, joystickAxisMap);
			platformInputManager._DeviceDisconnectedEvent = e => ReInput.controllers.Disconnect(e.rewiredId);
			ReInput.SetFrame();
			platformInputManager.Initialize();
			readJoystick = platformInputManager.GetInputDataUpdateDelegate();
			Debug.Log("Rewired: macOS plug-in loaded");
		}

		partial void UpdatePlatform()
		{
			if (platformInputManager == null) return;
			ReInput.SetFrame();
			platformInputManager.Update(ReInput.currentUpdateLoop);
			foreach (PlatformJoystick joystick in ReInput.controllers.joysticks)
				if (joystick.Read(readJoystick)) ReInput.controllers.lastActive = joystick;
		}

		partial void DestroyPlatform()
		{
			if (platformInputManager == null) return;
			platformInputManager.OnDestroy();
			platformInputManager = null;
		}

		/// <summary>
		/// The plug-in imports the macOS frameworks by their paths; they all resolve to the C
		/// stand-in beside this assembly. Data symbols are loaded by path with
		/// NativeLibrary.Load(path, assembly, null), which asks the load context rather than the
		/// DllImport resolver, so both are hooked. The resolver can be set once per assembly.
		/// </summary>
		private static void MapFrameworks(Assembly plugin)
		{
			if (frameworksMapped) return;
			frameworksMapped = true;
			string stub = Path.Combine(Path.GetDirectoryName(typeof(InputManager).Assembly.Location), "libmacos_stub.so");
			NativeLibrary.SetDllImportResolver(plugin, (name, assembly, searchPath) =>
				name.StartsWith(FrameworksPath) ? NativeLibrary.Load(stub) : IntPtr.Zero);
			AssemblyLoadContext.GetLoadContext(plugin).ResolvingUnmanagedDll += (assembly, name) =>
				assembly == plugin && name.StartsWith(FrameworksPath) ? NativeLibrary.Load(stub) : IntPtr.Zero;
		}
	}
}
