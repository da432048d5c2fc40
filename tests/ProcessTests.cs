using System.Diagnostics;
using System.Reflection;
using System.Threading;
using Xunit;
using Zentevik.EvvaVex.Public.Utilities.Base;
using Zentevik.EvvaVex.Public.Utilities.Services;

public class ProcessTests
{
	/// <summary>
	/// Runs this test assembly as a program under mono, which prints ProcessAlias|ProcessName.
	/// </summary>
	private static string RunWith(string arguments)
	{
		var start = new ProcessStartInfo("mono", "\"" + Assembly.GetExecutingAssembly().Location + "\" " + arguments)
		{
			UseShellExecute = false,
			RedirectStandardOutput = true,
		};
		using (var process = Process.Start(start))
		{
			string output = process.StandardOutput.ReadToEnd().Trim();
			process.WaitForExit();
			return output;
		}
	}

	[Fact]
	public void ProcessAliasIsTheLastAliasElseTheShortProcessName()
	{
		Assert.Equal("Second|Second", RunWith("-alias First -ALIAS Second"));
		Assert.Equal("|Tests", RunWith("-alias"));
	}

	[Fact]
	public void MessagePumpBlocksUntilExitFromAnotherThread()
	{
		var pump = new Thread(ApplicationMessagePump.Start);
		pump.Start();
		Assert.False(pump.Join(200));

		new Thread(ApplicationMessagePump.Exit).Start();
		Assert.True(pump.Join(5000));
		ApplicationMessagePump.Start();
	}
}

/// <summary>
/// Entry point of this assembly when ProcessTests runs it as a program.
/// </summary>
public static class ProcessNameProgram
{
	public static void Main()
	{
		System.Console.WriteLine(EvvaVexEnvironmentSettings.ProcessAlias + "|" + EvvaVexEnvironmentSettings.ProcessName);
	}
}
