/*
 * Turns a textual locator into a new object along one of several ways: a .NET type name created by
 * reflection, an appSettings alias resolved to a type name or a remoting URL, or a COM class id
 * activated through ole32's CoCreateInstance. CreateInstance splits a "<way>:<locator>" string and
 * hands the locator to the matching public method. The alias methods first look the alias up
 * through Configured, and the three COM methods differ only in the context flag they pass to
 * CreateComInstance. Bad UCLs and unknown aliases raise FailException; other failures surface as
 * the runtime's own exceptions.
 */
using System;
using System.Configuration;
using System.Runtime.InteropServices;
using Zentevik.EvvaVex.Private.Interfaces.Utilities;
using Zentevik.EvvaVex.Public.Exceptions;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Brokering
{
	/// <summary>
	/// Creates objects by .NET type name, class broker alias, process broker alias, COM class id
	/// or UCL. The aliases are appSettings "ClassBroker.&lt;alias&gt;" and "ProcessBroker.&lt;alias&gt;".
	/// </summary>
	public class Factory : IFactory
	{
		/// <summary>
		/// COM activation context flags; CLSCTX_SERVER is the in-process, local and remote bits
		/// together, so COM may pick any kind of server.
		/// </summary>
		private const uint CLSCTX_INPROC_SERVER = 0x1;
		private const uint CLSCTX_LOCAL_SERVER = 0x4;
		private const uint CLSCTX_SERVER = 0x15;
		private static Guid IID_IUnknown = new Guid("00000000-0000-0000-C000-000000000046");

		[DllImport("ole32.dll")]
		private static extern int CoCreateInstance(ref Guid clsid, IntPtr outer, uint context, ref Guid iid, out IntPtr unknown);

		/// <summary>
		/// Creates the instance that a UCL "&lt;way&gt;:&lt;locator&gt;" names.
		/// </summary>
		public object CreateInstance(string ucl)
		{
			// Only the first colon splits, so the locator may itself contain colons; a null UCL
			// throws NullReferenceException here.
			int colon = ucl.IndexOf(':');
			if (colon < 0)
			{
				throw new FailException("Invalid UCL '" + ucl + "': expected <way>:<locator>");
			}

			string locator = ucl.Substring(colon + 1);
			// The way is matched case-insensitively, so "ClassBroker:Builder" reaches the class
			// broker.
			switch (ucl.Substring(0, colon).ToLowerInvariant())
			{
				case "reflection":
					return CreateInstanceViaReflection(locator);
				case "classbroker":
					return CreateInstanceViaClassBroker(locator);
				case "processbroker":
					return CreateInstanceViaProcessBroker(locator);
				case "com":
					return CreateInstanceViaCom(locator);
				case "cominprocess":
					return CreateInstanceViaComInProcess(locator);
				case "comoutofprocess":
					return CreateInstanceViaComOutOfProcess(locator);
				default:
					throw new FailException("Invalid UCL '" + ucl + "': unknown way");
			}
		}

		public object CreateInstanceViaClassBroker(string alias)
		{
			return CreateInstanceViaReflection(Configured("ClassBroker.", alias));
		}

		public object CreateInstanceViaProcessBroker(string alias)
		{
			return Activator.GetObject(typeof(MarshalByRefObject), Configured("ProcessBroker.", alias));
		}

		public object CreateInstanceViaReflection(string classId)
		{
			return Activator.CreateInstance(Type.GetType(classId, true));
		}

		public object CreateInstanceViaCom(string comClassID)
		{
			return CreateComInstance(comClassID, CLSCTX_SERVER);
		}

		public object CreateInstanceViaComInProcess(string comClassID)
		{
			return CreateComInstance(comClassID, CLSCTX_INPROC_SERVER);
		}

		public object CreateInstanceViaComOutOfProcess(string comClassID)
		{
			return CreateComInstance(comClassID, CLSCTX_LOCAL_SERVER);
		}

		private static string Configured(string prefix, string alias)
		{
			string value = ConfigurationManager.AppSettings[prefix + alias];
			if (value == null)
			{
				throw new FailException("Unknown alias '" + alias + "'");
			}
			return value;
		}

		private static object CreateComInstance(string comClassID, uint context)
		{
			Guid clsid = new Guid(comClassID);
			IntPtr unknown;
			// A failing HRESULT throws here, before the pointer is used.
			Marshal.ThrowExceptionForHR(CoCreateInstance(ref clsid, IntPtr.Zero, context, ref IID_IUnknown, out unknown));
			try
			{
				return Marshal.GetObjectForIUnknown(unknown);
			}
			finally
			{
				// The runtime wrapper holds its own reference, so releasing the one
				// CoCreateInstance returned keeps the count balanced.
				Marshal.Release(unknown);
			}
		}
	}
}
