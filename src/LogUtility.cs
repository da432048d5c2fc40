using System;
using System.Text;
using System.Threading;
using Zentevik.EvvaVex.Public.Interfaces.Log;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Services.ServiceToolkit.Logging;

namespace Zentevik.EvvaVex.Public.Utilities.Base
{
	/// <summary>
	/// Static class providing convenient access to logging.
	/// </summary>
	public static class LogUtility
	{
		/// <summary>
		/// Defaults to false. The Stacktrace property below reads and sets it.
		/// </summary>
		private static bool stacktrace;

		/// <summary>
		/// Logs an informational message including the details from an exception.
		/// </summary>
		/// <param name="originator">A message originator identification (e.g UID).</param>
		/// <param name="eventId">A distinct number providing a unique identification for the message, preferably not reused altogether.</param>
		/// <param name="description">The error message to log additianally to the exception details.</param>
		/// <param name="exception">A optional, and possibly null, reference to an exception, providing additional details for analysis.	</param>
		public static void Info(int originator, int eventId, string description, Exception exception)
		{
			BufferedLog.Log(originator, eventId, description, exception, BufferedLog.Info);
		}

		/// <summary>
		/// Logs an informational message including the details from an exception.
		/// </summary>
		/// <param name="originator">A message originator identification (e.g UID).</param>
		/// <param name="eventId">A distinct number providing a unique identification for the message, preferably not reused altogether.</param>
		/// <param name="description">The error message to log additianally to the exception details.</param>
		/// <param name="exception">A optional, and possibly null, reference to an exception, providing additional details for analysis.	</param>
		public static void InfoAlways(int originator, int eventId, string description, Exception exception)
		{
			BufferedLog.Log(originator, eventId, description, exception, BufferedLog.InfoAlways);
		}

		/// <summary>
		/// Logs a fatal error meassage including the details from an exception. This defines that the application must be restarted in order to attempt to recover.
		/// </summary>
		/// <param name="originator">A message originator identification (e.g UID).</param>
		/// <param name="eventId">A distinct number providing a unique identification for the message, preferably not reused altogether.</param>
		/// <param name="description">The error message to log additianally to the exception details.</param>
		/// <param name="exception">A optional, and possibly null, reference to an exception, providing additional details for analysis.	</param>
		public static void FatalError(int originator, int eventId, string description, Exception exception)
		{
			BufferedLog.Log(originator, eventId, description, exception, BufferedLog.FatalError);
		}

		/// <summary>
		/// Logs a non-recoverable error message including the details from an exception. This defines that the application must be restarted in order to attempt to recover.
		/// </summary>
		/// <param name="originator">A message originator identification (e.g UID).</param>
		/// <param name="eventId">A distinct number providing a unique identification for the message, preferably not reused altogether.</param>
		/// <param name="description">The error message to log additianally to the exception details.</param>
		/// <param name="exception">A optional, and possibly null, reference to an exception, providing additional details for analysis.	</param>
		public static void NonRecoverableError(int originator, int eventId, string description, Exception exception)
		{
			BufferedLog.Log(originator, eventId, description, exception, BufferedLog.NonRecoverableError);
		}

		/// <summary>
		/// Logs a user recoverable error message including the details from an exception. This error type defines that the error may have been caused by something the user did, and that it may be recovered by the user.
		/// </summary>
		/// <param name="originator">A message originator identification (e.g UID).</param>
		/// <param name="eventId">A distinct number providing a unique identification for the message, preferably not reused altogether.</param>
		/// <param name="description">The error message to log additianally to the exception details.</param>
		/// <param name="exception">A optional, and possibly null, reference to an exception, providing additional details for analysis.	</param>
		public static void UserRecoverableError(int originator, int eventId, string description, Exception exception)
		{
			BufferedLog.Log(originator, eventId, description, exception, BufferedLog.UserRecoverableError);
		}

		/// <summary>
		/// Logs a warning message including the details from an exception. This error type defines that the error is not critical for the current execution and that it may be ignored by administrative associated personnel.
		/// </summary>
		/// <param name="originator">A message originator identification (e.g UID).</param>
		/// <param name="eventId">A distinct number providing a unique identification for the message, preferably not reused altogether.</param>
		/// <param name="description">The error message to log additianally to the exception details.</param>
		/// <param name="exception">A optional, and possibly null, reference to an exception, providing additional details for analysis.	</param>
		public static void Warning(int originator, int eventId, string description, Exception exception)
		{
			BufferedLog.Log(originator, eventId, description, exception, BufferedLog.Warning);
		}

		/// <summary>
		/// The successful message logger should be used to indicate success to end users.
		/// </summary>
		/// <param name="originator">A message originator identification (e.g UID).</param>
		/// <param name="eventId">A distinct number providing a unique identification for the message, preferably not reused altogether.</param>
		/// <param name="description">The error message to log additianally to the exception details.</param>
		/// <param name="exception">A optional, and possibly null, reference to an exception, providing additional details for analysis.	</param>
		public static void Success(int originator, int eventId, string description, Exception exception)
		{
			BufferedLog.Log(originator, eventId, description, exception, BufferedLog.Success);
		}

		/// <summary>
		/// The cancelled message logger should be used to indicate a cancilation to end users.
		/// </summary>
		/// <param name="originator">A message originator identification (e.g UID).</param>
		/// <param name="eventId">A distinct number providing a unique identification for the message, preferably not reused altogether.</param>
		/// <param name="description">The error message to log additianally to the exception details.</param>
		/// <param name="exception">A optional, and possibly null, reference to an exception, providing additional details for analysis.	</param>
		public static void Cancelled(int originator, int eventId, string description, Exception exception)
		{
			BufferedLog.Log(originator, eventId, description, exception, BufferedLog.Cancelled);
		}

		/// <summary>
		/// The failed message logger should be used to indicate a failed ecication to end users.
		/// </summary>
		/// <param name="originator">A message originator identification (e.g UID).</param>
		/// <param name="eventId">A distinct number providing a unique identification for the message, preferably not reused altogether.</param>
		/// <param name="description">The error message to log additianally to the exception details.</param>
		/// <param name="exception">A optional, and possibly null, reference to an exception, providing additional details for analysis.	</param>
		public static void Failed(int originator, int eventId, string description, Exception exception)
		{
			BufferedLog.Log(originator, eventId, description, exception, BufferedLog.Failed);
		}

		/// <summary>
		/// The success message logger should be used when according to the test step a success is returned.
		/// </summary>
		/// <param name="originator">A message originator identification (e.g UID).</param>
		/// <param name="eventId">A distinct number providing a unique identification for the message, preferably not reused altogether.</param>
		/// <param name="description">The success message to log additianally to the exception details.</param>
		/// <param name="exception">A optional, and possibly null, reference to an exception, providing additional details for analysis.	</param>
		public static void TestSuccess(int originator, int eventId, string description, Exception exception)
		{
			BufferedLog.Log(originator, eventId, description, exception, BufferedLog.TestSuccess);
		}

		/// <summary>
		/// The error message logger should be used when according to the test step an error is returned.
		/// </summary>
		/// <param name="originator">A message originator identification (e.g UID).</param>
		/// <param name="eventId">A distinct number providing a unique identification for the message, preferably not reused altogether.</param>
		/// <param name="description">The failure message to log additianally to the exception details.</param>
		/// <param name="exception">A optional, and possibly null, reference to an exception, providing additional details for analysis.	</param>
		public static void TestError(int originator, int eventId, string description, Exception exception)
		{
			BufferedLog.Log(originator, eventId, description, exception, BufferedLog.TestError);
		}

		/// <summary>
		/// Logs an statistics message including the details from an exception.
		/// </summary>
		/// <param name="originator">A message originator identification (e.g UID).</param>
		/// <param name="eventId">A distinct number providing a unique identification for the message, preferably not reused altogether.</param>
		/// <param name="description">The statistics message to log additionally to the exception details.</param>
		/// <param name="exception">A optional, and possibly null, reference to an exception, providing additional details for analysis.	</param>
		public static void Statistics(int originator, int eventId, string description, Exception exception)
		{
			BufferedLog.Log(originator, eventId, description, exception, BufferedLog.Statistics);
		}

		/// <summary>
		/// Logs soley the stacktrace of the given thread (or current thread) and exception (if not indifferent).
		/// </summary>
		/// <param name="originator">A message originator identification (e.g UID).</param>
		/// <param name="eventId">A distinct number providing a unique identification for the message, preferably not reused altogether.</param>
		/// <param name="description">The statistics message to log additionally to the exception details.</param>
		/// <param name="exception">A optional, and possibly null, reference to an exception, providing additional details for analysis.	</param>
		public static void StackTrace(int originator, int eventId, string description, Exception exception)
		{
			BufferedLog.Log(originator, eventId, description, exception, BufferedLog.StackTrace);
		}

		///
		/// HERE LIVE THE OVERLOADS FOR ALL ABOVE METHODS WITHOUT EXCEPTION
		/// 

		/// <summary>
		/// Logs an informational message.
		/// </summary>
		/// <param name="originator">A message originator identification (e.g UID).</param>
		/// <param name="eventId">A distinct number providing a unique identification for the message, preferably not reused altogether.</param>
		/// <param name="description">The error message to log.</param>
		public static void Info(int originator, int eventId, string description)
		{
			BufferedLog.Log(originator, eventId, description, null, BufferedLog.Info);
		}

		/// <summary>
		/// Logs an informational message.
		/// </summary>
		/// <param name="originator">A message originator identification (e.g UID).</param>
		/// <param name="eventId">A distinct number providing a unique identification for the message, preferably not reused altogether.</param>
		/// <param name="description">The error message to log.</param>
		public static void InfoAlways(int originator, int eventId, string description)
		{
			BufferedLog.Log(originator, eventId, description, null, BufferedLog.InfoAlways);
		}

		/// <summary>
		/// Logs a fatal error meassage. This defines that the application must be restarted in order to attempt to recover.
		/// </summary>
		/// <param name="originator">A message originator identification (e.g UID).</param>
		/// <param name="eventId">A distinct number providing a unique identification for the message, preferably not reused altogether.</param>
		/// <param name="description">The error message to log.</param>
		public static void FatalError(int originator, int eventId, string description)
		{
			BufferedLog.Log(originator, eventId, description, null, BufferedLog.FatalError);
		}

		/// <summary>
		/// Logs a non-recoverable error message. This defines that the application must be restarted in order to attempt to recover.
		/// </summary>
		/// <param name="originator">A message originator identification (e.g UID).</param>
		/// <param name="eventId">A distinct number providing a unique identification for the message, preferably not reused altogether.</param>
		/// <param name="description">The error message to log.</param>
		public static void NonRecoverableError(int originator, int eventId, string description)
		{
			BufferedLog.Log(originator, eventId, description, null, BufferedLog.NonRecoverableError);
		}

		/// <summary>
		/// Logs a user recoverable error message. This error type defines that the error may have been cauesd by something the user did, and that it may be recovered by the user.
		/// </summary>
		/// <param name="originator">A message originator identification (e.g UID).</param>
		/// <param name="eventId">A distinct number providing a unique identification for the message, preferably not reused altogether.</param>
		/// <param name="description">The error message to log.</param>
		public static void UserRecoverableError(int originator, int eventId, string description)
		{
			BufferedLog.Log(originator, eventId, description, null, BufferedLog.UserRecoverableError);
		}

		/// <summary>
		/// Logs a warning message. This error type defines that the error is not critical for the current execution and that it may be ignored by administrative associated personnel.
		/// </summary>
		/// <param name="originator">A message originator identification (e.g UID).</param>
		/// <param name="eventId">A distinct number providing a unique identification for the message, preferably not reused altogether.</param>
		/// <param name="description">The warning message to log.</param>
		public static void Warning(int originator, int eventId, string description)
		{
			BufferedLog.Log(originator, eventId, description, null, BufferedLog.Warning);
		}

		/// <summary>
		/// The successful message logger should be used to indicate success to end users.
		/// </summary>
		/// <param name="originator">A message originator identification (e.g UID).</param>
		/// <param name="eventId">A distinct number providing a unique identification for the message, preferably not reused altogether.</param>
		/// <param name="description">The success message to log.</param>
		public static void Success(int originator, int eventId, string description)
		{
			BufferedLog.Log(originator, eventId, description, null, BufferedLog.Success);
		}

		/// <summary>
		/// The cancelled message logger should be used when a test is cancelled.
		/// </summary>
		/// <param name="originator">A message originator identification (e.g UID).</param>
		/// <param name="eventId">A distinct number providing a unique identification for the message, preferably not reused altogether.</param>
		/// <param name="description">The cancelled message to log.</param>
		public static void Cancelled(int originator, int eventId, string description)
		{
			BufferedLog.Log(originator, eventId, description, null, BufferedLog.Cancelled);
		}

		/// <summary>
		/// The failed message logger should be used when a test fails.
		/// </summary>
		/// <param name="originator">A message originator identification (e.g UID).</param>
		/// <param name="eventId">A distinct number providing a unique identification for the message, preferably not reused altogether.</param>
		/// <param name="description">The failure message to log.</param>
		public static void Failed(int originator, int eventId, string description)
		{
			BufferedLog.Log(originator, eventId, description, null, BufferedLog.Failed);
		}

		/// <summary>
		/// The success message logger should be used when according to the test step a success is returned.
		/// </summary>
		/// <param name="originator">A message originator identification (e.g UID).</param>
		/// <param name="eventId">A distinct number providing a unique identification for the message, preferably not reused altogether.</param>
		/// <param name="description">The success message to log.</param>
		public static void TestSuccess(int originator, int eventId, string description)
		{
			BufferedLog.Log(originator, eventId, description, null, BufferedLog.TestSuccess);
		}

		/// <summary>
		/// The error message logger should be used when according to the test step an error is returned.
		/// </summary>
		/// <param name="originator">A message originator identification (e.g UID).</param>
		/// <param name="eventId">A distinct number providing a unique identification for the message, preferably not reused altogether.</param>
		/// <param name="description">The failure message to log.</param>
		public static void TestError(int originator, int eventId, string description)
		{
			BufferedLog.Log(originator, eventId, description, null, BufferedLog.TestError);
		}

		/// <summary>
		/// Logs an statistics message.
		/// </summary>
		/// <param name="originator">A message originator identification (e.g UID).</param>
		/// <param name="eventId">A distinct number providing a unique identification for the message, preferably not reused altogether.</param>
		/// <param name="description">The statistics message to log.</param>
		public static void Statistics(int originator, int eventId, string description)
		{
			BufferedLog.Log(originator, eventId, description, null, BufferedLog.Statistics);
		}

		/// <summary>
		/// Logs solely the stacktrace of the current thread.
		/// </summary>
		/// <param name="originator">A message originator identification (e.g UID).</param>
		/// <param name="eventId">A distinct number providing a unique identification for the message, preferably not reused altogether.</param>
		/// <param name="description">The message to log with the stacktrace.</param>
		public static void StackTrace(int originator, int eventId, string description)
		{
			BufferedLog.Log(originator, eventId, description, null, BufferedLog.StackTrace);
		}

		/// <summary>
		/// Exercises the logging path against the DEFAULT broker. It is fed fatal errors without an
		/// exception, with a caught exception, with an unthrown exception, with a wrapped exception
		/// and with a three-level chain of inner exceptions.
		/// </summary>
		public static void Main()
		{
			// Switched on first so that every fatal error below takes the stack-trace path.
			Stacktrace = true;
			
			BrokerUtilities.GetBroker("DEFAULT");

			FatalError(0x1168A, 1, "Test Fatal Error");

			try
			{
				throw new FailException("Test catched Exception"); 
			}
			catch (Exception e)
			{
				FatalError(0x1168A, 2, "Test Fatal Error 2", e);
			} 

			FatalError(0x1168A, 3, "Test Fatal Error 3", new Exception());

			try
			{
				throw new FailException("Test Inner Exception");
			}
			catch (Exception e)
			{
				FatalError(0x1168A, 4, "Test Fatal Error 4", new FailException("inner", e));
			}

			Exception exc = null;
			try
			{
				throw new FailException("Test Multilevel Inner Exception");
			}
			catch (Exception e)
			{
				try
				{
					throw new FailException("Test Multilevel Inner Exception 2", e);
				}
				catch (Exception e2)
				{
					try
					{
						throw new Exception("Test Multilevel Inner Exception 3", e2);
					}
					catch (Exception e3)
					{
						FatalError(0x1168A, 5, "Test Fatal Error 5", e3);
						exc = e3;
					}
				}
			}
			// Logs the same three-level exception as entry 5, this time from outside the catch
			// blocks.
			FatalError(0x1168A, 6, "Test Fatal Error 6", exc);
		}

		/// <summary>
		/// Skip the stacktrace from exceptions if set (default), so as to reduce clutter in the logs
		/// </summary>
		public static bool Stacktrace
		{
			// This is a plain static field with no synchronisation, so a change made by one thread
			// may be seen late by others.
			get { return stacktrace; }
			set { stacktrace = value; }
		}

		/// <summary>
		/// Sets the <see cref="LogRepository"/> for <see cref="LogUtility"/>.
		/// Logs all <see cref="Message"/> stored in the buffer.
		/// </summary>
		public static ILogging LogRepository
		{
			set
			{
				// A null value is ignored, so the buffered messages stay queued.
				if (value != null)
				{
					BufferedLog.LogRepository = value;
				}
			}
		}

		/// <summary>
		/// Add logRepository for <see cref="LogUtility"/>.
		/// Logs all <see cref="Message"/> stored in the buffer.
		/// </summary>
		public static void AddLogRepository(ILogging logRepository)
		{
			BufferedLog.LogRepository = logRepository;
		}

		/// <summary>
		/// Remove logRepository for <see cref="LogUtility"/>.
		/// </summary>
		public static void RemoveLogRepository(ILogging logRepository)
		{
			BufferedLog.RemoveLogRepository(logRepository);
		}
	}

	/// <summary>
	/// Holds one log message. The static part keeps messages in a queue until at least one log sink
	/// is registered, and then passes them on to every registered sink.
	/// </summary>
	internal sealed class BufferedLog
	{
		/// Please inline all these constants.
		public const Int32 Info = 1;
		public const Int32 InfoAlways = 2;
		public const Int32 FatalError = 3;
		public const Int32 NonRecoverableError = 4;
		public const Int32 UserRecoverableError = 5;
		public const Int32 Warning = 6;
		public const Int32 Success = 7;
		public const Int32 Cancelled = 8;
		public const Int32 Failed = 9;
		public const Int32 TestSuccess = 10;
		public const Int32 TestError = 11;
		public const Int32 Statistics = 12;
		public const Int32 StackTrace = 13;
		private const string ExceptionTitle = " Exception: ";

		private System.Int32 logType;
		private System.Int32 originator;
		private System.Int32 eventId;
		private string threadName;
		private string description;
		private Exception exception;

		/// <summary>
		/// Synchronized wrapper, so a drain can dequeue while threads that log before any sink is
		/// attached enqueue.
		/// </summary>
		private static System.Collections.Queue queue = System.Collections.Queue.Synchronized(new System.Collections.Queue(100));
		private static System.Collections.ArrayList usedLogRepositories = new System.Collections.ArrayList();
		private static bool hasLogRepositories = false;
		/// <summary>
		/// An object used only as the lock for the list of sinks and its flag.
		/// </summary>
		private static System.Int32[] syncLocForLogRepositories = new System.Int32[1];

		private BufferedLog(Int32 theOriginator, Int32 theEventId, string theDescription, Exception theException, Int32 theLogType)
		{
			originator = theOriginator;
			eventId = theEventId;
			description = theDescription;
			exception = theException;
			logType = theLogType;

			StringBuilder builder = new StringBuilder(64);
			// Each message records the name of the thread that logged it. An unnamed thread
			// contributes an empty name, giving just "@" plus the fixed suffix.
			builder.Append(Thread.CurrentThread.Name).Append('@').Append("10.1.1.2");

			threadName = builder.ToString();
		}

		public static ILogging LogRepository
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				if (value != null)
				{
					// The queue is drained once before the sink is registered and once after.
					// Messages enqueued while hasLogRepositories was still false are caught by the
					// second pass, rather than being stranded.
					ActuallyLog(value);

					AddLogRepository(value);

					ActuallyLog(value);

					// Shrinks the queue's storage after draining, since buffering is normally only
					// needed at start-up.
					queue.TrimToSize();
				}
			}
		}

		private static bool HasLogRepository(ILogging logRepository)
		{
			foreach (ILogging logg in usedLogRepositories)
			{
				// Compares by reference, so the same sink instance is only ever registered once.
				if (logRepository == logg)
				{
					return true;
				}
			}

			return false;
		}

		public static void AddLogRepository(ILogging logRepository)
		{
			lock (syncLocForLogRepositories)
			{
				if (!HasLogRepository(logRepository))
				{
					usedLogRepositories.Add(logRepository);
					hasLogRepositories = true;
				}
			}
		}

		public static void RemoveLogRepository(ILogging logRepository)
		{
			int index = 0;
			lock (syncLocForLogRepositories)
			{
				foreach (ILogging logg in usedLogRepositories)
				{
					if (logRepository == logg)
					{
						// Removes only the first match and breaks at once, because changing the
						// list while still enumerating it would throw.
						usedLogRepositories.RemoveAt(index);
						break;
					}
					index++;
				}
				hasLogRepositories = usedLogRepositories.Count != 0;
			}
		}

		public static void Log(Int32 originator, Int32 eventId, string description, Exception exception, Int32 logType)
		{
			BufferedLog message = new BufferedLog(originator, eventId, description, exception, logType);

			// The flag is read under the lock that adding and removing sinks take, so a message is
			// never queued after the drain that follows the first sink, nor sent to an empty list.
			lock (syncLocForLogRepositories)
			{
				if (hasLogRepositories)
				{
					// Every sink is called while the lock is held, so a sink that logs back into
					// this class from another thread would block until this call finishes.
					foreach (ILogging logg in usedLogRepositories)
					{
						ActuallyLog(logg, message);
					}
				}
				else
				{
					queue.Enqueue(message);
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static void ActuallyLog(ILogging logRepository, BufferedLog message)
		{
			StringBuilder stackTrace=null;
			bool logStackTrace = false;

			// A stack trace of the current thread is added for error and warning types only when
			// Stacktrace is on. NonRecoverableError and StackTrace messages always get one.
			if(LogUtility.Stacktrace || message.logType == BufferedLog.NonRecoverableError || message.logType == BufferedLog.StackTrace)
			{
				if(message.logType == BufferedLog.StackTrace || 
					message.logType == BufferedLog.FatalError ||
					message.logType == BufferedLog.NonRecoverableError ||
					message.logType == BufferedLog.UserRecoverableError ||
					message.logType == BufferedLog.Warning)
				{
					// The first four frames are skipped so the trace starts near the caller of
					// LogUtility rather than inside this logging code.
					ExceptionHelper.StackTraceToText(ref stackTrace, message.description, Thread.CurrentThread, new System.Diagnostics.StackTrace(4, ExceptionHelper.UseSymbolInformation));
					logStackTrace = true;
				}
			}

			Exception exception = message.exception;

			if (exception != null)
			{
				// With Stacktrace on, an error or warning that carries an exception also gets that
				// exception's full stack.
				logStackTrace |= LogUtility.Stacktrace && (
					message.logType == BufferedLog.FatalError ||
					message.logType == BufferedLog.NonRecoverableError ||
					message.logType == BufferedLog.UserRecoverableError ||
					message.logType == BufferedLog.Warning);

				if (
					message.logType == BufferedLog.StackTrace ||
					logStackTrace || 
					ExceptionHelper.ExceptionNeedsLog(exception))
				{
					ExceptionHelper.GetStackTraceFromException(ref stackTrace, message.description, exception);
				}
				else
				{
					string exceptionMessage = exception.Message;

					// The exception text is replaced with a fixed anonymized message when the
					// helper says it may hold sensitive data.
					if (ExceptionHelper.ExceptionInformationRequiresAnonymization(exception))
					{
						exceptionMessage = ExceptionHelper.AnonymizedExceptionMessage;
					}

					if (!string.IsNullOrEmpty(exceptionMessage))
					{
						// Exception details are appended only when the description does not
						// already contain the exception message, so the same text does not appear
						// twice.
						if (string.IsNullOrEmpty(message.description) || message.description.IndexOf(exceptionMessage) < 0)
						{
							// The builder is given enough capacity up front for the description,
							// the title and the message, plus 100 characters of room for the type
							// name.
							StringBuilder builder = new StringBuilder(100 + (message.description == null ? 0 : message.description.Length) + ExceptionTitle.Length + exceptionMessage.Length);

							if (!string.IsNullOrEmpty(message.description))
							{
								builder.Append(message.description);
							}

							builder.Append(ExceptionTitle);
							builder.Append(exception.GetType().FullName);
							builder.Append(" ");
							builder.Append(exceptionMessage);

							stackTrace = builder;
						}
					}
				}
			}

			string description = stackTrace==null ? message.description : stackTrace.ToString();

			switch (message.logType)
			{
				case Info:
					logRepository.LogInfo(message.originator, message.eventId, message.threadName, description);
					break;
				case InfoAlways:
					logRepository.LogInfoAlways(message.originator, message.eventId, message.threadName, description);
					break;
				case FatalError:
					logRepository.LogFatalError(message.originator, message.eventId, message.threadName, description);
					break;
				case NonRecoverableError:
					logRepository.LogNonRecoverableError(message.originator, message.eventId, message.threadName, description);
					break;
				case UserRecoverableError:
					logRepository.LogUserRecoverableError(message.originator, message.eventId, message.threadName, description);
					break;
				case Warning:
					logRepository.LogWarning(message.originator, message.eventId, message.threadName, description);
					break;
				case Success:
					logRepository.LogSuccess(message.originator, message.eventId, message.threadName, description);
					break;
				case Cancelled:
					logRepository.LogCancelled(message.originator, message.eventId, message.threadName, description);
					break;
				case Failed:
					logRepository.LogFailed(message.originator, message.eventId, message.threadName, description);
					break;
				case TestSuccess:
					logRepository.LogTestSuccess(message.originator, message.eventId, message.threadName, description);
					break;
				case TestError:
					logRepository.LogTestError(message.originator, message.eventId, message.threadName, description);
					break;
				case Statistics:
					logRepository.LogStatistics(message.originator, message.eventId, message.threadName, description);
					break;
				// StackTrace messages are delivered at info level; only their text differs.
				case StackTrace:
					logRepository.LogInfo(message.originator, message.eventId, message.threadName, description);
					break;
				default:
					// An unknown log type is reported as a non-recoverable error marked "Program
					// error", rather than being dropped.
					logRepository.LogNonRecoverableError(message.originator, message.eventId, message.threadName, "Program error: " + description);
					break;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static void ActuallyLog(ILogging logRepository)
		{
			// Count and Dequeue are two separate calls. Two drains running at once could both see
			// one remaining item, and the second Dequeue would then throw on an empty queue.
			while(queue.Count > 0)
			{
				BufferedLog message = (BufferedLog)queue.Dequeue();

				ActuallyLog(logRepository, message);
			}
		}
	}
}
