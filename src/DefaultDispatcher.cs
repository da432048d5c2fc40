using System;
using System.Collections.Generic;
using System.Threading;
using Zentevik.EvvaVex.Private.Interfaces.Utilities;

namespace Zentevik.EvvaVex.Public.Utilities.Base
{
	/// <summary>
	/// Runs queued actions one at a time and in order on its own background thread. Because the
	/// thread is a background thread, it does not keep the process alive.
	/// </summary>
	internal class DefaultDispatcher : IDispatcher
	{
		private Thread thread;
		private Queue<Action> queue = new Queue<Action>();
		
		/// <summary>
		/// The thread starts at construction, so actions can be queued as soon as the object
		/// exists.
		/// </summary>
		internal DefaultDispatcher(string threadName)
		{
			Start(threadName);
		}

		/// <summary>
		/// Queues an action that will be fired on the dispatcher thread. 
		/// </summary>
		/// <param name="a">Action to be fired</param>
		public virtual void AsyncInvoke(Action a)
		{
			lock (queue)
			{
				queue.Enqueue(a);
				// Wakes the main loop if it is waiting on an empty queue; the pulse is only seen
				// because it is sent while the lock is held.
				Monitor.Pulse(queue);
			}
		}

		/// <summary>
		/// Starts the dispatcher thread. Must only enque and Ivoke if this method was previously called.
		/// </summary>
		/// <param name="threadName"></param>
		public virtual void Start(string threadName)
		{
			thread = new Thread(MainLoop);
			thread.Name = threadName;
			thread.IsBackground = true;
			thread.Start();
		}

		/// <summary>
		/// Coerces all tasks to be executed in the context of the DispatcherThread.
		/// </summary>
		/// <param name="action">Delegate to be executed</param>
		public virtual void SyncInvoke(Action action)
		{
			// When already on the dispatcher thread, the action runs inline; queuing it and
			// waiting would deadlock, since this thread is the only one that drains the queue.
			if (CheckAccess())
			{
				action();
			}
			else
			{
				ManualResetEvent mre = new ManualResetEvent(false);
				Exception exception = null;

				AsyncInvoke(
					delegate()
					{
						try
						{
							action();
						}
						catch (Exception e)
						{
							// The exception is caught on the dispatcher thread and rethrown on the
							// caller below. Rethrowing with throw exception resets its stack trace
							// to this method.
							exception = e;
						}
						finally
						{
							mre.Set();
						}
					}
				);

				// Blocks until the action has finished, whether or not it threw, because finally
				// always sets the event.
				mre.WaitOne();
				mre.Close();
				if (exception != null)
				{
					throw exception;
				}
			}
		}

		/// <summary>
		/// Fires the action on the dispatcher thread. If the current thread is the dispatcher thread,
		/// the action is fired synchronously, otherwise <see cref="AsyncInvoke"/> is called.
		/// </summary>
		/// <param name="action">Delegate to be executed</param>
		public virtual void Invoke(Action action)
		{
			if (CheckAccess())
			{
				action();
			}
			else
			{
				AsyncInvoke(action);
			}
		}

		/// <summary>
		/// Support invocations' check access to the Dispatcher thread
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if <see cref="CheckAccess()"/> is run on the Dispatcher thread, else <c>false</c>.
		/// </returns>
		public virtual bool CheckAccess()
		{
			return Thread.CurrentThread == thread;
		}
		
		/// <summary>
		/// Main loop of the dispatcher. Continuously dequeues delegates from the <see cref="queue"/> and invokes them.
		/// </summary>
		private void MainLoop()
		{
			// Never returns; the thread ends only with the process.
			while (true)
			{
				Action a = null;

				lock (queue)
				{
					// After a wake-up the queue is checked again before dequeuing, so a wake-up
					// that finds nothing to dequeue just loops round.
					if (queue.Count == 0)
					{
						Monitor.Wait(queue);
					}

					if (queue.Count > 0)
					{
						a = queue.Dequeue();
					}
				}

				if (a != null)
				{
					try
					{
						// Any exception from an action is swallowed, so one failing action does
						// not stop the loop. SyncInvoke callers still see it, because their
						// wrapper catches it first.
						a();
					}
					catch (Exception)
					{
						// Do nothing
					}
				}
			}
		}
	}
}
