using System;

using System.Reflection;
using Zentevik.EvvaVex.Public.Interfaces.Miscellaneous;

namespace Zentevik.EvvaVex.Public.Utilities.Base
{
	/// <summary>
	/// Preferred way to obtain a broker instance. This class offers only methods dealing with individual
	/// features of brokering, therefore, it is more suitable for clients that are not willing to go for
	/// the full ClassBroker
	/// </summary>
	public class BrokerUtilities
	{
		private static MethodInfo methodInfo;

		/// <summary>
		/// Returns the broker for the given context, or null when no GetBroker method could be
		/// resolved. A null context falls back to "EvvaVex.Public".
		/// </summary>
		public static IBroker GetBroker(string contextName)
		{
			IBroker retVal = null;
			
			// The lookup runs once and is cached in a static field without a lock, so two threads
			// racing here may both resolve it; both store an equivalent method.
			if (methodInfo == null)
			{
				try
				{
					// This is the correct thing to do in client land, it will obtain a broker inside the client process (aka DLL).
					// The side effect of doing so is that the iListener configuration in a shared broker will never take effect.
					string assemblyVersion = Assembly.GetExecutingAssembly().FullName;
					// FullName reads "Name, Version=..., Culture=..., PublicKeyToken=...".
					// Everything from the first comma on is reused, so the private assembly is
					// loaded with the same version and key as this one.
					int commaIndex = assemblyVersion.IndexOf(',');
					string fullyQualifedAssemblyName = "Zentevik.EvvaVex.Private.Base.Utilities" + assemblyVersion.Substring(commaIndex);
					Assembly assembly = Assembly.Load(fullyQualifedAssemblyName);
					Type type = assembly.GetType("Zentevik.EvvaVex.Private.Base.Utilities.Brokering.Broker");
					methodInfo = type.GetMethod("GetBroker");
				}
				catch (Exception)
				{
					// Fallback if the pms-ini-defined broker assembly is not the component that has been loaded.
					Type type = Type.GetType("Zentevik.EvvaVex.Private.Base.Utilities.Brokering.Broker");
					// If the type cannot be found by this route either, type is null and GetMethod
					// throws to the caller; methodInfo then stays null and the next call tries
					// again.
					methodInfo = type.GetMethod("GetBroker");
				}
			}

			if (contextName == null)
			{
				contextName = "EvvaVex.Public";
			}

			if (methodInfo != null)
			{
				// The target is static, so the instance argument is null; the context name is the
				// single argument.
				retVal = (IBroker)methodInfo.Invoke(null, new string[]{ contextName });
			}

			return retVal;
		}
	}
}
