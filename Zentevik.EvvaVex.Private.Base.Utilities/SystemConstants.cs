using System.Configuration;

namespace Zentevik.EvvaVex.Private.Base.Utilities
{
	/// <summary>
	/// System-wide switches, read from the appSettings of the running program.
	/// </summary>
	public static class SystemConstants
	{
		/// <summary>
		/// appSettings "TestMode"; false when absent.
		/// </summary>
		public static bool TestMode
		{
			get
			{
				bool testMode;
				return bool.TryParse(ConfigurationManager.AppSettings["TestMode"], out testMode) && testMode;
			}
		}
	}
}
