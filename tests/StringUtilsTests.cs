/*
 * Pins the text produced by the time formatters and checks that the shell runner returns both of a
 * child process's output streams in full. The time strings are compared literally, one call per
 * expected form. The shell runner's Execute method and its two output properties are NonPublic, so
 * they are reached through reflection.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using Xunit;

public class StringUtilsTests
{
	[Fact]
	public void TimeStringShowsMinutesSecondsAndHundredths()
	{
		// 75.5 seconds splits into 1 minute and 15.50 seconds; for -90 both parts carry the minus,
		// giving -1 and -30.00.
		Assert.Equal("1:15.50", StringUtils.GetTimeString(75.5f));
		Assert.Equal("-1:-30.00", StringUtils.GetTimeString(-90f));
		// The short form drops the hundredths: 125.2 becomes 2 minutes and 05 seconds.
		Assert.Equal("2:05", StringUtils.GetTimeStringShort(125.2f));
	}

	[Fact]
	public void TimeDiffStringsCarryOneSign()
	{
		Assert.Equal("-1:15.50", StringUtils.GetTimeDiffString(-75.5f));
		// Zero is shown with a plus sign, so every diff string begins with a single sign.
		Assert.Equal("+0:00.00", StringUtils.GetTimeDiffString(0f));
		Assert.Equal("-75.00", StringUtils.GetTimeDiffStringShort(-75f));
		Assert.Equal("+2:05.25", StringUtils.GetTimeDiffStringShort(125.25f));
	}

	[Fact]
	public void ShellCommandReturnsOutputAndErrorLargerThanAPipeHolds()
	{
		ShellCmd shell = new ShellCmd();
		MethodInfo execute = typeof(ShellCmd).GetMethod("Execute", BindingFlags.NonPublic | BindingFlags.Instance);
		// The child writes 30000 lines to standard error first and then 30000 to standard output.
		// If the runner read only one stream while the other filled, both processes would block,
		// so the call runs on a task.
		Task<object> run = Task.Run(() => execute.Invoke(shell, new object[] { "sh", "-c \"seq 30000 >&2; seq 30000\"" }));
		// A one-minute limit turns such a hang into a failing test instead of a stuck run.
		Assert.True(run.Wait(TimeSpan.FromMinutes(1)));

		// The first assertion expects 0 as Execute's boxed result; then both streams must end with
		// the last line, so nothing was cut off.
		Assert.Equal(0, run.Result);
		Func<string, object> read = name => typeof(ShellCmd).GetProperty(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(shell);
		Assert.EndsWith("\n30000\n", (string)read("StandardOutput"));
		Assert.EndsWith("\n30000\n", (string)read("StandardError"));
	}
}
