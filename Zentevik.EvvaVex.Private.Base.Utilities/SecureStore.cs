using System.Configuration;
using System.Security;
using Zentevik.EvvaVex.Private.Interfaces.Utilities;

namespace Zentevik.EvvaVex.Private.Base.Utilities
{
	/// <summary>
	/// The passwords of service accounts, kept as appSettings "SecureStore.&lt;account&gt;".
	/// Impersonate creates it with its public parameterless constructor.
	/// </summary>
	public class SecureStore : ISecureDataControl
	{
		/// <summary>
		/// Returns the password stored for the account as a read-only SecureString, or null.
		/// </summary>
		public SecureString GetSecureData(string name)
		{
			string stored = ConfigurationManager.AppSettings["SecureStore." + name];
			if (stored == null)
			{
				return null;
			}

			SecureString secure = new SecureString();
			foreach (char c in stored)
			{
				secure.AppendChar(c);
			}
			secure.MakeReadOnly();
			return secure;
		}
	}
}
