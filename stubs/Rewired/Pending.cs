// Stands in for the Rewired core's keyboard side until the core helper's files are merged (temporary).
using UnityEngine;

namespace Rewired
{
	public enum ControllerType
	{
		Keyboard,
		Mouse,
		Joystick,
		Custom
	}

	public class Controller
	{
		public class Extension
		{
		}
	}

	public sealed class Keyboard : Controller
	{
		public bool GetKeyDown(KeyCode key)
		{
			return false;
		}
	}

	public static partial class ReInput
	{
		public static readonly ControllerHelper controllers = new ControllerHelper();

		public sealed class ControllerHelper
		{
			public readonly Keyboard Keyboard = new Keyboard();
		}
	}
}
