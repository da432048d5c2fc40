using System.Threading;
using Xunit;
using Zentevik.EvvaVex.Public.Utilities.Services;

public class ProcessTests
{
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
