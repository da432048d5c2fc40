using System.Collections.Generic;
using Zentevik.EvvaVex.Private.Interfaces.Utilities;

namespace Zentevik.EvvaVex.Public.Utilities.Base
{
	/// <summary>
	/// This class acts as a repository of dispatchers for each xmip application thread.
	/// Only one Presentation Layer dispatcher is created for each application in the
	/// presence of multiple module diagnostics.
	/// </summary>
	public static class DispatcherFactory
	{
		/// <summary>
		/// A constant designating a Presentation Layer Dispatcher.
		/// </summary>
		public const string PresentationLayerDispatcher = "PresentationLayerDispatcher";
		public const string ApplicationLayerDispatcher = "ApplicationLayerDispatcher";

		/// <summary>
		/// The dispatchers.
		/// </summary>
		private static Dictionary<string, IDispatcher> dispatchers = new Dictionary<string, IDispatcher>();

		/// <summary>
		/// Returns a reference to the dispatcher with the specified name,
		/// creting a new one if it does not exist in the repository.
		/// The identifier Strings MUST be unique.
		/// </summary>
		/// <param name="name">Thread Name of the Dispatcher</param>
		/// <returns>IDispatcher</returns>
		public static IDispatcher GetDispatcher(string name)
		{
			IDispatcher d;
			
			// The lock makes sure that concurrent callers asking for the same name get one shared
			// instance and start only one thread.
			lock(dispatchers)
			{
				if(!dispatchers.TryGetValue(name, out d))
				{
					// The presentation layer name gets its own dispatcher type; every other name
					// gets a DefaultDispatcher whose thread carries that name.
					if(name == DispatcherFactory.PresentationLayerDispatcher)
					{
						d = new PresentationLayerDispatcher();
					}
					else
					{
						d = new DefaultDispatcher(name);
					}
				
					dispatchers.Add(name, d);
				}
			}
			
			return d;
		}
	}
}
