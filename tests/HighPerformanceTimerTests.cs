/*
 * Checks that HighPerformanceTimer adds up Start/Stop intervals in ticks, with Frequency ticks per
 * second, and derives its millisecond and microsecond values from them.
 */
using System.Threading;
using Xunit;
using Zentevik.EvvaVex.Public.Utilities.Base.Native;

public class HighPerformanceTimerTests
{
	[Fact]
	public void IntervalsAddUpInTicksOfFrequency()
	{
		var timer = new HighPerformanceTimer();
		timer.Start();
		Thread.Sleep(50);
		timer.Stop();
		long first = timer.ElapsedTicks;
		timer.Start();
		Thread.Sleep(20);
		timer.Stop();

		Assert.InRange(first, timer.Frequency / 20, timer.Frequency * 5);
		Assert.InRange(timer.ElapsedTicks - first, timer.Frequency / 50, timer.Frequency * 5);
		Assert.Equal(timer.ElapsedTicks / (double)timer.Frequency * 1000.0, timer.ElapsedMilli);
		Assert.Equal(timer.ElapsedMilli.ToString("g3") + " millisec", timer.ElapsedMilliStr);
		// Frequency/400000 ticks is 1/400000 s, which is 2.5 microseconds.
		Assert.Equal((2.5).ToString("g3") + " microsec", timer.DeltaMicroStr(timer.Frequency / 400000));

		// Reset zeroes the ticks; the 9 ms lower bound after a 10 ms sleep shows RunningMilli
		// counts from Reset.
		timer.Reset();
		Assert.Equal(0, timer.ElapsedTicks);
		Thread.Sleep(10);
		Assert.InRange(timer.RunningMilli, 9.0, 5000.0);
	}
}
