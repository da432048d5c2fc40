using System;

namespace Zentevik.EvvaVex.Private.Interfaces.Utilities
{
	/// <summary>
	/// Runs actions on the thread of a dispatcher; see DispatcherFactory.
	/// </summary>
	public interface IDispatcher
	{
		void AsyncInvoke(Action a);
		void Start(string threadName);
		void SyncInvoke(Action action);
		void Invoke(Action action);
		bool CheckAccess();
	}
}
