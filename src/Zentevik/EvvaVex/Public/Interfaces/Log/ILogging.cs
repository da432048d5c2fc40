/*
 * Declares the twelve level methods a log sink implements. Each receives the originator and event
 * id numbers, the logging thread's name and the finished description, so a sink only has to format
 * or store them.
 */
namespace Zentevik.EvvaVex.Public.Interfaces.Log
{
	/// <summary>
	/// A log sink. LogUtility hands each message to the method of its level.
	/// </summary>
	public interface ILogging
	{
		/// <summary>
		/// The tests show LogUtility.StackTrace has no method of its own; its messages arrive here,
		/// with the stack in the description.
		/// </summary>
		void LogInfo(int originator, int eventId, string threadName, string description);
		void LogInfoAlways(int originator, int eventId, string threadName, string description);
		void LogFatalError(int originator, int eventId, string threadName, string description);
		void LogNonRecoverableError(int originator, int eventId, string threadName, string description);
		void LogUserRecoverableError(int originator, int eventId, string threadName, string description);
		void LogWarning(int originator, int eventId, string threadName, string description);
		void LogSuccess(int originator, int eventId, string threadName, string description);
		void LogCancelled(int originator, int eventId, string threadName, string description);
		void LogFailed(int originator, int eventId, string threadName, string description);
		void LogTestSuccess(int originator, int eventId, string threadName, string description);
		void LogTestError(int originator, int eventId, string threadName, string description);
		void LogStatistics(int originator, int eventId, string threadName, string description);
	}
}
