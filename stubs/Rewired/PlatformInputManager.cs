// Stands in for the Rewired core: the base types a platform plug-in implements, and the interfaces between them.
using System;
using Rewired.Interfaces;

namespace Rewired
{
	/// <summary>
	/// A platform's joystick source, made by a PlatformInitializer. The core calls Initialize, then
	/// Update each frame; it hears of joysticks through the event fields and reads them through the
	/// delegate that GetInputDataUpdateDelegate returns.
	/// </summary>
	public abstract class PlatformInputManager
	{
		protected internal Action<UpdateControllerInfoEventArgs> _UpdateControllerInfoEvent;
		protected internal Action<BridgedController> _DeviceConnectedEvent;
		protected internal Action<ControllerDisconnectedEventArgs> _DeviceDisconnectedEvent;
		protected internal Action _SystemDeviceConnectedEvent;
		protected internal Action _SystemDeviceDisconnectedEvent;

		public abstract int deviceCount { get; }
		public abstract PlatformInputManager primaryInputManager { get; }
		public abstract IInputSource inputSource { get; }
		public abstract InputSource inputSourceType { get; }
		public abstract void Initialize();
		public abstract void Update(UpdateLoopType updateLoop);
		public abstract void OnDestroy();
		public abstract Action<int, ControllerDataUpdater> GetInputDataUpdateDelegate();
		public abstract void UpdateControllerData(int inputManagerId, ControllerDataUpdater data);
		public abstract void SystemDeviceConnected();
		public abstract void SystemDeviceDisconnected();
		public abstract void SetUnityJoystickId(int joystickId, int unityJoystickId);
		public abstract IUnifiedMouseSource GetUnifiedMouseSource();
		public abstract IUnifiedKeyboardSource GetUnifiedKeyboardSource();
	}

	/// <summary>
	/// What a platform plug-in's entry point returns: Initialize makes its PlatformInputManager, or
	/// null on another platform.
	/// </summary>
	public abstract class PlatformInitializer
	{
		public abstract object Initialize(IConfigVars_Internal configVars);
		public abstract IElementIdentifierTool CreateTool(string inputSourceString);
	}
}

namespace Rewired.Interfaces
{
	public interface IConfigVars_Internal
	{
	}

	public interface IInputSource
	{
	}

	public interface IUnifiedMouseSource
	{
	}

	public interface IUnifiedKeyboardSource
	{
	}

	// A joystick as its platform input manager shows it to the core.
	public interface IInputManagerJoystickPublic
	{
		string name { get; }
		void SetVibration(float amount, int motorIndex);
		void StopVibration();
	}

	public interface IInputManagerJoystick : IInputManagerJoystickPublic
	{
		int rewiredId { get; }
		int inputManagerId { get; }
	}

	// A tool that shows a platform's joystick elements as text.
	public interface IElementIdentifierTool
	{
		void Initialize(Rewired.Internal.GUIText guiText);
		void Start();
		void Update();
		void OnDestroy();
	}
}
