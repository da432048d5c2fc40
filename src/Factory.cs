using System;	
using System.Reflection;
using Zentevik.EvvaVex.Private.Interfaces.Utilities;

namespace Zentevik.EvvaVex.Public.Utilities.Base
{
	/// <summary>
	/// Interface of the factory component, responsible for the creation of objects.
	/// This is for creation of Brokers, or creation of fully configured POCO objects
	/// from other components.
	/// </summary>
	public class Factory
	{
		/// <summary>
		/// Created on first use by the PrivateFactory getter and reused for every later call.
		/// </summary>
		private static IFactory privateFactory;

		/// <summary>
		/// Returns an object reference to the instance of the class specified by the given UCL (Uniform Class Locator).
		/// </summary>
		/// <param name="ucl">An UCL identifying the class to instantiate.</param>
		/// <returns>The instance for the given UCL.</returns>
		public static object CreateInstance(string ucl)
		{
			// Every call below delegates to the private factory, so the first call of any of them
			// loads the private assembly. Load failures surface here as exceptions.
			return PrivateFactory.CreateInstance(ucl);
		}

		/// <summary>
		/// Returns an object reference to a class instance.
		/// This method will use the <see cref="IClassBroker"/> Interface.
		/// </summary>
		/// <param name="alias">Parameter validated by the method. Client may display error messages if validation fails.</param>
		/// <returns>The instance for the given alias.</returns>
		public static object CreateInstanceViaClassBroker(string alias)
		{
			return PrivateFactory.CreateInstanceViaClassBroker(alias);
		}

		/// <summary>
		/// Returns a proxy reference to a class instance for remote access.
		/// This method will use the <see cref="IProcessBroker"/> Interface.
		/// </summary>
		/// <param name="alias">The alias.</param>
		/// <returns>The instance for the given alias.</returns>
		public static object CreateInstanceViaProcessBroker(string alias)
		{
			return PrivateFactory.CreateInstanceViaProcessBroker(alias);
		}

		/// <summary>
		/// Returns an object reference to a class instance.
		/// This method will use the .NET type name and does not require a classbroker configuration.
		/// </summary>
		/// <param name="classId">Type name of the .NET class</param>
		/// <returns>The instance for the given .NET type name.</returns>
		public static object CreateInstanceViaReflection(string classId)
		{
			return PrivateFactory.CreateInstanceViaReflection(classId);
		}


		/// <summary>
		/// Returns an object reference to a class instance.
		/// This method will use the CoCreateInstance(..) and does not require a classbroker configuration..
		/// </summary>
		/// <param name="comClassID">Must be the full string form of the CLSID of the object to be activated</param>
		/// <returns>The instance for the given class id.</returns>
		public static object CreateInstanceViaCom(string comClassID)
		{
			return PrivateFactory.CreateInstanceViaCom(comClassID);
		}


		/// <summary>
		/// Returns object references to a class instance.
		/// This method will use the CoCreateInstance(..) and does not require a class broker configuration..
		/// </summary>
		/// <param name="comClassID">Must be the full string form of the CLSID of the object to be activated</param>
		/// <returns>The instance for the given class id.</returns>
		public static object CreateInstanceViaComInProcess(string comClassID)
		{
			return PrivateFactory.CreateInstanceViaComInProcess(comClassID);
		}


		/// <summary>
		/// Returns object references to a class instance.
		/// This method will use the CoCreateInstance(..) and does not require a classbroker configuration..
		/// </summary>
		/// <param name="comClassID">Must be the full string form of the CLSID of the object to be activated</param>
		/// <returns>The instance for the given class id.</returns>
		public static object CreateInstanceViaComOutOfProcess(string comClassID)
		{
			return PrivateFactory.CreateInstanceViaComOutOfProcess(comClassID);
		}

		
		static private IFactory PrivateFactory
		{
			get
			{
				// Lazy creation without a lock. Concurrent first calls may each create a factory,
				// and the one assigned last is the one kept.
				if (privateFactory == null)
				{
					string assemblyVersion = Assembly.GetExecutingAssembly().FullName;
					int commaIndex = assemblyVersion.IndexOf(',');
					string fullyQualifedAssemblyName = "Zentevik.EvvaVex.Private.Base.Utilities" + assemblyVersion.Substring(commaIndex);
					Assembly assembly = Assembly.Load(fullyQualifedAssemblyName);
					Type type = assembly.GetType("Zentevik.EvvaVex.Private.Base.Utilities.Brokering.Factory");
					// If the type is missing, GetType returns null and CreateInstance throws.
					// Unlike BrokerUtilities, there is no fallback here.
					privateFactory = (IFactory)Activator.CreateInstance(type);
				}

				return privateFactory;
			}
		}
	}
}
