using System;
using System.Diagnostics;

// Waits on what runs beside the frames (sockets, downloads, worker threads) give it a minute of
// wall-clock time: room for a machine many times slower than an idle one, while a broken job
// still fails its test within that minute.
static class RealTime
{
	static readonly TimeSpan patience = TimeSpan.FromMinutes(1);

	/// <summary>
	/// Steps until done; false when the minute ran out first.
	/// </summary>
	public static bool StepUntil(Func<bool> done, Action step)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!done())
		{
			if (clock.Elapsed > patience)
				return false;
			step();
		}
		return true;
	}
}
