using System;

namespace Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities
{
	/// <summary>
	/// Access to the platform's process settings.
	/// </summary>
	public static class PlatformUtil
	{
		/// <summary>
		/// Sets the variable in this process's environment.
		/// </summary>
		public static void SetEnvironmentString(string name, string value)
		{
			Environment.SetEnvironmentVariable(name, value);
		}
	}
}
