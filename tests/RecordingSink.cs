/*
 * Records every log call as one string "Level|originator|eventId|thread|description" in a list
 * that the tests read after logging has finished. The tests then compare levels and fields by
 * splitting each string on '|'. The twelve ILogging methods differ only in the level text, which
 * is the method name without "Log".
 */
using System.Collections.Generic;
using Zentevik.EvvaVex.Public.Interfaces.Log;

/// <summary>
/// A log sink that keeps each message as "Level|originator|eventId|thread|description".
/// </summary>
public class RecordingSink : ILogging
{
	/// <summary>
	/// Public and read without the lock; the tests read it only after their logging calls have
	/// returned.
	/// </summary>
	public readonly List<string> Messages = new List<string>();

	private void Add(string level, int originator, int eventId, string threadName, string description)
	{
		// List<T> does not synchronise Add, and sinks may be called from several threads, so the
		// lock keeps concurrent calls from corrupting it.
		lock (Messages)
		{
			// Tests take split field 4 as the whole description, which holds only while
			// descriptions contain no '|'; numbers appear in decimal, so originator 71306 stays
			// "71306".
			Messages.Add(level + "|" + originator + "|" + eventId + "|" + threadName + "|" + description);
		}
	}

	public void LogInfo(int originator, int eventId, string threadName, string description) { Add("Info", originator, eventId, threadName, description); }
	public void LogInfoAlways(int originator, int eventId, string threadName, string description) { Add("InfoAlways", originator, eventId, threadName, description); }
	public void LogFatalError(int originator, int eventId, string threadName, string description) { Add("FatalError", originator, eventId, threadName, description); }
	public void LogNonRecoverableError(int originator, int eventId, string threadName, string description) { Add("NonRecoverableError", originator, eventId, threadName, description); }
	public void LogUserRecoverableError(int originator, int eventId, string threadName, string description) { Add("UserRecoverableError", originator, eventId, threadName, description); }
	public void LogWarning(int originator, int eventId, string threadName, string description) { Add("Warning", originator, eventId, threadName, description); }
	public void LogSuccess(int originator, int eventId, string threadName, string description) { Add("Success", originator, eventId, threadName, description); }
	public void LogCancelled(int originator, int eventId, string threadName, string description) { Add("Cancelled", originator, eventId, threadName, description); }
	public void LogFailed(int originator, int eventId, string threadName, string description) { Add("Failed", originator, eventId, threadName, description); }
	public void LogTestSuccess(int originator, int eventId, string threadName, string description) { Add("TestSuccess", originator, eventId, threadName, description); }
	public void LogTestError(int originator, int eventId, string threadName, string description) { Add("TestError", originator, eventId, threadName, description); }
	public void LogStatistics(int originator, int eventId, string threadName, string description) { Add("Statistics", originator, eventId, threadName, description); }
}
