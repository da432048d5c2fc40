/*
 * Drives LogUtility through RecordingSink and checks what each sink receives. Messages logged
 * before any sink exists are held and handed to the first sink added, and every attached sink gets
 * later messages at their own level. Exceptions are written in a short form or, with the
 * Stacktrace switch or an inner exception, as a full chain with I/O messages anonymized.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Utilities.Base;

/// <summary>
/// LogUtility's sinks and switches are static, so all tests that touch them stay in this class.
/// </summary>
public class LogUtilityTests
{
	/// <summary>
	/// Logs through a new sink with the Stacktrace switch as given, and returns what it received.
	/// </summary>
	private static RecordingSink Capture(bool stacktrace, Action log)
	{
		var sink = new RecordingSink();
		// The switch is static, so each capture sets it rather than inheriting a value from
		// another test.
		LogUtility.Stacktrace = stacktrace;
		LogUtility.LogRepository = sink;
		try
		{
			log();
		}
		finally
		{
			// Removing the sink in finally keeps a failing log call from leaving it attached for
			// later tests.
			LogUtility.RemoveLogRepository(sink);
		}
		return sink;
	}

	[Fact]
	public void MessagesWaitForASinkThenReachEveryAddedSinkAtTheirLevel()
	{
		// LogUtility passes more than the bare thread name; the expected text has an '@' suffix
		// after it.
		string thread = Thread.CurrentThread.Name + "@10.1.1.2";
		LogUtility.Stacktrace = false;
		// No sink is attached yet, so this message waits and becomes first's message 0.
		LogUtility.Info(1, 99, "buffered");

		var first = new RecordingSink();
		var second = new RecordingSink();
		LogUtility.LogRepository = first;
		// second is added after the waiting message was handed out, so it gets only the later
		// ones.
		LogUtility.AddLogRepository(second);
		try
		{
			Action<int, int, string>[] levels =
			{
				LogUtility.Info, LogUtility.InfoAlways, LogUtility.FatalError, LogUtility.NonRecoverableError,
				LogUtility.UserRecoverableError, LogUtility.Warning, LogUtility.Success, LogUtility.Cancelled,
				LogUtility.Failed, LogUtility.TestSuccess, LogUtility.TestError, LogUtility.Statistics, LogUtility.StackTrace,
			};
			for (int i = 0; i < levels.Length; i++)
			{
				// The event id is the index, so ids 3 and 12 below mean NonRecoverableError and
				// StackTrace.
				levels[i](2, i, "m" + i);
			}
			LogUtility.RemoveLogRepository(first);
			LogUtility.Info(3, 1, "after removal");
		}
		finally
		{
			// The test relies on removing an already removed sink being harmless.
			LogUtility.RemoveLogRepository(first);
			LogUtility.RemoveLogRepository(second);
		}

		Assert.Equal("Info|1|99|" + thread + "|buffered", first.Messages[0]);
		string[] expected = { "Info", "InfoAlways", "FatalError", "NonRecoverableError", "UserRecoverableError", "Warning",
			"Success", "Cancelled", "Failed", "TestSuccess", "TestError", "Statistics", "Info" };
		Assert.Equal(expected, first.Messages.Skip(1).Select(m => m.Split('|')[0]));
		Assert.Equal(first.Messages.Skip(1), second.Messages.Take(13));
		Assert.Equal("Info|3|1|" + thread + "|after removal", second.Messages.Last());
		// 14 is the waiting message plus the 13 level calls; "after removal" reached only second.
		Assert.Equal(14, first.Messages.Count);

		// Without the switch only NonRecoverableError and StackTrace carry the thread's stack.
		var withStack = first.Messages.Where(m => m.Contains(" Thread: ")).Select(m => m.Split('|')[2]);
		Assert.Equal(new[] { "3", "12" }, withStack);

		// A first sink added through AddLogRepository gets the waiting messages too.
		LogUtility.Info(4, 1, "waited");
		var third = new RecordingSink();
		LogUtility.AddLogRepository(third);
		LogUtility.RemoveLogRepository(third);
		Assert.Equal("Info|4|1|" + thread + "|waited", third.Messages.Single());
	}

	[Fact]
	public void StacktraceSwitchWritesTheStackAndTheWholeExceptionChain()
	{
		Exception chained;
		try
		{
			throw new FailException("outer", new FileNotFoundException("C:/patients/doe.dcm"));
		}
		catch (Exception e)
		{
			chained = e;
		}

		var sink = Capture(true, () => LogUtility.FatalError(1, 5, "fatal", chained));

		string description = sink.Messages.Single().Split('|')[4];
		Assert.StartsWith("fatal Thread: ", description);
		Assert.Contains(" Exception: Zentevik.EvvaVex.Public.Exceptions.FailException outer", description);
		Assert.Contains(" Exception: System.IO.FileNotFoundException (message anonymized)", description);
		Assert.Contains("StacktraceSwitchWritesTheStackAndTheWholeExceptionChain", description);
		Assert.DoesNotContain("patients", description);
	}

	[Fact]
	public void ExceptionsTakeTheShortFormUnlessTheCauseWouldBeLost()
	{
		var sink = Capture(false, () =>
		{
			LogUtility.Warning(1, 1, "warn", new InvalidOperationException("boom"));
			LogUtility.Warning(1, 2, "boom happened", new InvalidOperationException("boom"));
			LogUtility.Info(1, 3, "io", new IOException("C:/patients/doe.dcm"));
			LogUtility.Info(1, 4, "chained", new Exception("outer", new Exception("inner")));
		});

		var descriptions = sink.Messages.Select(m => m.Split('|')[4]).ToArray();
		Assert.Equal("warn Exception: System.InvalidOperationException boom", descriptions[0]);
		// When the description already contains the exception message, as "boom happened" contains
		// "boom", only the description is written.
		Assert.Equal("boom happened", descriptions[1]);
		// I/O exceptions are anonymized in the short form too.
		Assert.Equal("io Exception: System.IO.IOException (message anonymized)", descriptions[2]);
		// An inner exception forces the full chain even with the switch off.
		Assert.StartsWith("chained Exception: System.Exception outer", descriptions[3]);
		Assert.Contains(" Exception: System.Exception inner", descriptions[3]);
	}

	[Fact]
	public void MainSendsSixFatalErrorsWithStacksAndChains()
	{
		var sink = Capture(false, LogUtility.Main);

		Assert.Equal(new[] { "1", "2", "3", "4", "5", "6" }, sink.Messages.Select(m => m.Split('|')[2]));
		Assert.All(sink.Messages, m => Assert.StartsWith("FatalError|71306|", m));
		Assert.All(sink.Messages, m => Assert.Contains(" Thread: ", m));
		Assert.Contains(" Exception: Zentevik.EvvaVex.Public.Exceptions.FailException Test catched Exception", sink.Messages[1]);
		Assert.Contains(" Exception: Zentevik.EvvaVex.Public.Exceptions.FailException Test Inner Exception", sink.Messages[3]);
		Assert.Contains("FailException Test Multilevel Inner Exception 2", sink.Messages[5]);
		// The newline right after the message tells this inner exception apart from "... Exception
		// 2".
		Assert.Contains("FailException Test Multilevel Inner Exception" + System.Environment.NewLine, sink.Messages[5]);
	}
}
