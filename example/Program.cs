/*
 * Shows the start-up sequence of a program on this platform. It installs a console log sink,
 * initialises the environment settings and fetches the default broker, then emits LogUtility's
 * built-in test messages. Next it runs timed work on a named dispatcher thread while the main
 * thread blocks in the message pump, and finally it creates an object through a class broker
 * alias.
 */
using System;
using System.Threading;
using Zentevik.EvvaVex.Public.Interfaces.Log;
using Zentevik.EvvaVex.Public.Utilities.Base;
using Zentevik.EvvaVex.Public.Utilities.Base.Native;
using Zentevik.EvvaVex.Public.Utilities.Services;

namespace Example
{
	/// <summary>
	/// A log sink that writes one line per message: level, originator, event id, thread, description.
	/// </summary>
	internal class ConsoleSink : ILogging
	{
		private static void Write(string level, int originator, int eventId, string threadName, string description)
		{
			// The originator is printed in hex, so Originator 0xE1 appears as "0xE1"; the other
			// fields appear as given.
			Console.WriteLine("{0} 0x{1:X} {2} [{3}] {4}", level, originator, eventId, threadName, description);
		}

		public void LogInfo(int originator, int eventId, string threadName, string description) { Write("Info", originator, eventId, threadName, description); }
		public void LogInfoAlways(int originator, int eventId, string threadName, string description) { Write("InfoAlways", originator, eventId, threadName, description); }
		public void LogFatalError(int originator, int eventId, string threadName, string description) { Write("FatalError", originator, eventId, threadName, description); }
		public void LogNonRecoverableError(int originator, int eventId, string threadName, string description) { Write("NonRecoverableError", originator, eventId, threadName, description); }
		public void LogUserRecoverableError(int originator, int eventId, string threadName, string description) { Write("UserRecoverableError", originator, eventId, threadName, description); }
		public void LogWarning(int originator, int eventId, string threadName, string description) { Write("Warning", originator, eventId, threadName, description); }
		public void LogSuccess(int originator, int eventId, string threadName, string description) { Write("Success", originator, eventId, threadName, description); }
		public void LogCancelled(int originator, int eventId, string threadName, string description) { Write("Cancelled", originator, eventId, threadName, description); }
		public void LogFailed(int originator, int eventId, string threadName, string description) { Write("Failed", originator, eventId, threadName, description); }
		public void LogTestSuccess(int originator, int eventId, string threadName, string description) { Write("TestSuccess", originator, eventId, threadName, description); }
		public void LogTestError(int originator, int eventId, string threadName, string description) { Write("TestError", originator, eventId, threadName, description); }
		public void LogStatistics(int originator, int eventId, string threadName, string description) { Write("Statistics", originator, eventId, threadName, description); }
	}

	internal static class Program
	{
		private const int Originator = 0xE1;

		private static void Main()
		{
			// Set first so the messages below are printed as they are logged rather than waiting
			// for a sink.
			LogUtility.LogRepository = new ConsoleSink();

			EvvaVexEnvironmentSettings.Init();
			var broker = BrokerUtilities.GetBroker(BrokerContextConstants.defaultContext);
			// An unset variable concatenates as nothing, leaving "EVVAVEX_VERSION=, broker ...".
			LogUtility.Info(Originator, 1, "EVVAVEX_VERSION=" + Environment.GetEnvironmentVariable("EVVAVEX_VERSION") + ", broker " + broker.GetType().FullName);

			// The tests show this sends six FatalError messages, each with a stack and an
			// exception chain.
			LogUtility.Main();

			// The action runs on the dispatcher's own background thread named ExampleWorker.
			DispatcherFactory.GetDispatcher("ExampleWorker").AsyncInvoke(() =>
			{
				var timer = new HighPerformanceTimer();
				timer.Start();
				Thread.Sleep(100);
				timer.Stop();
				// ElapsedMilliStr keeps three significant digits, so 100.37 ms prints as "100
				// millisec".
				LogUtility.Info(Originator, 2, "Work took " + timer.ElapsedMilliStr);
				ApplicationMessagePump.Exit();
			});
			// Blocks the main thread until Exit is called, here by the worker's action above.
			ApplicationMessagePump.Start();

			// Reads appSettings "ClassBroker.Greeting"; a missing key throws FailException, which
			// nothing here catches.
			object created = Factory.CreateInstanceViaClassBroker("Greeting");
			LogUtility.Info(Originator, 3, "Class broker alias Greeting created " + created.GetType().FullName);
		}
	}
}
