using System;

namespace Zentevik.EvvaVex.Public.Exceptions
{
	/// <summary>
	/// Thrown when an operation of the platform fails; its message may be shown to the client.
	/// </summary>
	public class FailException : Exception
	{
		public FailException(string message)
			: base(message)
		{
		}

		public FailException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
