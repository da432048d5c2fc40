using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Zentevik.EvvaVex.Public.Utilities.Base.Native
{
	/// <summary>
	/// High resolution timer based on the hardware performance counter.
	/// </summary>
	public sealed class HighPerformanceTimer
	{
		[DllImport("Kernel32.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern bool QueryPerformanceCounter(out long performanceCount);

		[DllImport("Kernel32.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern bool QueryPerformanceFrequency(out long frequency);


		private static long highperfCountFrequency;

		/// <summary>
		/// Reads the tick frequency once for all instances. Every conversion divides by it, so a
		/// frequency of 1 is used when the counter is unavailable, which avoids dividing by zero.
		/// </summary>
		static HighPerformanceTimer()
		{
			// If not FALSE then the operating system supports a Hardware Counter
			// If FALSE then no Hardware Counter is available

			if (QueryPerformanceFrequency(out highperfCountFrequency) == false)
			{// high-performance counter not supported. set the frequency to 1
				highperfCountFrequency = 1;
			}

			// Runs every native call once at type load, so the first measured interval does not
			// include that start-up cost.
			HighPerformanceTimer hpt = new HighPerformanceTimer();
			hpt.Start();
			hpt.Stop();
			hpt.Reset();
			long l = hpt.Now;
		}

		long start = 0;
		long elapsed = 0;


		/// <summary>
		/// Starts the timer counter
		/// </summary>
		public void Start()
		{
			// Only the start mark is set; ticks already in elapsed are kept, so Start and Stop
			// pairs add up.
			QueryPerformanceCounter(out start);
		}
		/// <summary>
		/// Stop the timer counter
		/// </summary>
		public void Stop()
		{
			long stop;
			QueryPerformanceCounter(out stop);

			// Adds this interval to the running total. Calling Stop twice without a new Start
			// counts the time from the same start twice.
			elapsed += (stop - start);
		}
		/// <summary>
		/// Reset the timer counter
		/// </summary>
		public void Reset()
		{
			elapsed = 0;
			// Clears the total and sets a new start mark, so RunningDelta counts from the reset.
			Start();
		}

		/// <summary>
		/// Seconds since the start of the timer
		/// </summary>
		public double ElapsedSec
		{
			get { return (double)elapsed / highperfCountFrequency; }
		}

		/// <summary>
		/// Frequency of the highperfCounter in ticks per second
		/// </summary>
		public Int64 Frequency
		{
			get { return highperfCountFrequency; }
		}
		/// <summary>
		/// Number of highperfCounter ticks since the start of the timer
		/// </summary>
		public Int64 ElapsedTicks
		{
			get { return elapsed; }
		}

		/// <summary>
		/// Now in highperfCounter ticks.
		/// </summary>
		public Int64 Now
		{
			get
			{
				long now;
				QueryPerformanceCounter(out now);
				return now;
			}
		}

		/// <summary>
		/// Start in highperfCounter ticks.
		/// </summary>
		public Int64 StartTicks
		{
			get { return start; }
		}

		/// <summary>
		/// Milliseconds since the start of the timer
		/// </summary>
		public double ElapsedMilli
		{
			// Ticks are divided by the frequency first and then scaled. For example, 5,000 ticks
			// at 10,000,000 Hz gives 0.0005 s, which is 0.5 ms.
			get { return (((double)elapsed) / highperfCountFrequency) * 1000.0; }
		}
		/// <summary>
		/// Microseconds since the start of the timer
		/// </summary>
		public double ElapsedMicro
		{
			get { return (((double)elapsed) / highperfCountFrequency) * 1000000; }
		}
		/// <summary>
		/// Nanoseconds since the start of the timer
		/// </summary>
		public double ElapsedNano
		{
			get { return (((double)elapsed) / highperfCountFrequency) * 1000000000; }
		}


		/// <summary>
		/// Seconds since the start of the timer in a readable format
		/// </summary>
		public string ElapsedSecStr
		{
			get { return HighPerformanceTimer.SecStr(ElapsedSec); }
		}

		/// <summary>
		/// Milliseconds since the start of the timer in a readable format
		/// </summary>
		public string ElapsedMilliStr
		{
			get { return HighPerformanceTimer.MilliStr(ElapsedMilli); }
		}
		/// <summary>
		/// Microseconds since the start of the timer in a readable format
		/// </summary>
		public string ElapsedMicroStr
		{
			get { return HighPerformanceTimer.MicroStr(ElapsedMicro); }
		}
		/// <summary>
		/// Nanoseconds since the start of the timer in a readable format
		/// </summary>
		public string ElapsedNanoStr
		{
			get { return HighPerformanceTimer.NanoStr(ElapsedNano); }
		}

		/// <summary>
		/// Currently Running Delta. When the timer is still elapsed, this will give you 
		/// what the timer would calculate to if it were stopped now.
		/// </summary>
		public long RunningDelta
		{
			get
			{
				// Counts only from the last Start. Unlike ElapsedTicks, it does not include
				// earlier Start and Stop intervals.
				return this.Now - start;
			}
		}

		/// <summary>
		/// Currently Running Delta in Seconds. When the timer is still elapsed, this will give you 
		/// what the timer would calculate to if it were stopped now.
		/// </summary>
		public Double RunningSec
		{
			get
			{
				return DeltaSec(RunningDelta);
			}
		}

		/// <summary>
		/// Currently Running Delta in Milliseconds. When the timer is still elapsed, this will give you 
		/// what the timer would calculate to if it were stopped now.
		/// </summary>
		public Double RunningMilli
		{
			get
			{
				return DeltaMilli(RunningDelta);
			}
		}
		/// <summary>
		/// Currently Running Delta in Microseconds. When the timer is still elapsed, this will give you 
		/// what the timer would calculate to if it were stopped now.
		/// </summary>
		public Double RunningMicro
		{
			get
			{
				return DeltaMicro(RunningDelta);
			}
		}
		/// <summary>
		/// Currently Running Delta in Nanoseconds. When the timer is still elapsed, this will give you 
		/// what the timer would calculate to if it were stopped now.
		/// </summary>
		public Double RunningNano
		{
			get
			{
				return DeltaNano(RunningDelta);

			}
		}

		/// <summary>
		/// Converts ticks to Seconds
		/// </summary>
		/// <param name="deltaTicks">delta value in highperfCounter ticks</param>
		public Double DeltaSec(Int64 deltaTicks)
		{
			return ((Double)deltaTicks) / highperfCountFrequency;
		}

		/// <summary>
		/// Converts ticks to Milliseconds
		/// </summary>
		/// <param name="deltaTicks">delta value in highperfCounter ticks</param>
		public Double DeltaMilli(Int64 deltaTicks)
		{
			return (((Double)deltaTicks) / highperfCountFrequency) * 1000.0;
		}
		/// <summary>
		/// Converts ticks to Microseconds
		/// </summary>
		/// <param name="deltaTicks">delta value in highperfCounter ticks</param>
		public Double DeltaMicro(Int64 deltaTicks)
		{
			return (((Double)deltaTicks) / highperfCountFrequency) * 1000000;
		}
		/// <summary>
		/// Converts ticks to Nanoseconds
		/// </summary>
		/// <param name="deltaTicks">delta value in highperfCounter ticks</param>
		public Double DeltaNano(Int64 deltaTicks)
		{
			return (((Double)deltaTicks) / highperfCountFrequency) * 1000000000;
		}


		/// <summary>
		/// Converts ticks to Seconds in a readable format
		/// </summary>
		/// <param name="deltaTicks">delta value in highperfCounter ticks</param>
		public String DeltaSecStr(Int64 deltaTicks)
		{
			return HighPerformanceTimer.SecStr(DeltaSec(deltaTicks));
		}

		/// <summary>
		/// Converts ticks to Milliseconds in a readable format
		/// </summary>
		/// <param name="deltaTicks">delta value in highperfCounter ticks</param>
		public String DeltaMilliStr(Int64 deltaTicks)
		{
			return HighPerformanceTimer.MilliStr(DeltaMilli(deltaTicks));
		}
		/// <summary>
		/// Converts ticks to Microseconds in a readable format
		/// </summary>
		/// <param name="deltaTicks">delta value in highperfCounter ticks</param>
		public String DeltaMicroStr(Int64 deltaTicks)
		{
			return HighPerformanceTimer.MicroStr(DeltaMicro(deltaTicks));
		}
		/// <summary>
		/// Converts ticks to Nanoseconds in a readable format
		/// </summary>
		/// <param name="deltaTicks">delta value in highperfCounter ticks</param>
		public String DeltaNanoStr(Int64 deltaTicks)
		{
			return HighPerformanceTimer.NanoStr(DeltaNano(deltaTicks));
		}

		/// <summary>
		/// Determines the correct format for seconds
		/// </summary>
		/// <param name="delta">delta value in highperfCounter seconds</param>
		private static string SecStr(Double delta)
		{
			// "g3" keeps three significant digits. For example, 0.0012345 becomes "0.00123 sec",
			// and the result uses the current culture's decimal separator.
			return delta.ToString("g3") + " sec";
		}
		/// <summary>
		/// Determines the correct format for milliseconds
		/// </summary>
		/// <param name="delta">delta value in highperfCounter milliseconds</param>
		private static string MilliStr(Double delta)
		{
			return delta.ToString("g3") + " millisec";
		}
		/// <summary>
		/// Determines the correct format for microseconds
		/// </summary>
		/// <param name="delta">delta value in highperfCounter microseconds</param>
		private static string MicroStr(Double delta)
		{
			return delta.ToString("g3") + " microsec";
		}
		/// <summary>
		/// Determines the correct format for nanoseconds
		/// </summary>
		/// <param name="delta">delta value in highperfCounter nanoseconds</param>
		private static string NanoStr(Double delta)
		{
			return delta.ToString("g3") + " nanosec";
		}
	}
}
