using System.Collections.Generic;
using Zentevik.EvvaVex.Public.Interfaces.Miscellaneous;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Brokering
{
	/// <summary>
	/// The broker of one context. There is one per context name, names compared as exact strings.
	/// </summary>
	public class Broker : IBroker
	{
		private static readonly Dictionary<string, Broker> brokers = new Dictionary<string, Broker>(System.StringComparer.Ordinal);

		private Broker()
		{
		}

		/// <summary>
		/// Returns the broker of the context, made on its first request.
		/// </summary>
		public static IBroker GetBroker(string contextName)
		{
			lock (brokers)
			{
				Broker broker;
				if (!brokers.TryGetValue(contextName, out broker))
				{
					broker = new Broker();
					brokers.Add(contextName, broker);
				}
				return broker;
			}
		}
	}
}
