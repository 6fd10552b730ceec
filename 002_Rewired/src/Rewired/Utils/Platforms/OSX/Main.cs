/*
 * Public, editor-hidden entry point that returns the shared OSX platform initializer typed as
 * object, since the Initializer class itself is internal.
 */
namespace Rewired.Utils.Platforms.OSX
{
	using Rewired.Data;
	using Rewired.InputManagers;
	using Rewired.Interfaces;
	using Rewired.Platforms;
	using Rewired.Utils;
	using Rewired.Utils.Platforms.OSX;
	using System.ComponentModel;
	using System.Runtime.CompilerServices;

	[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
	public static class Main
	{
		public static object GetPlatformInitializer()
		{
			return Initializer.GetPlatformInitializer();
		}
	}
}
