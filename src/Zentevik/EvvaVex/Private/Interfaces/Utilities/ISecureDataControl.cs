using System.Security;

namespace Zentevik.EvvaVex.Private.Interfaces.Utilities
{
	/// <summary>
	/// A store of secret data, such as the passwords of service accounts.
	/// </summary>
	public interface ISecureDataControl
	{
		/// <summary>
		/// Returns the data stored under the name, or null when there is none.
		/// </summary>
		SecureString GetSecureData(string name);
	}
}
