using Xunit;

public class StringUtilsTests
{
	[Fact]
	public void TimeStringShowsMinutesSecondsAndHundredths()
	{
		Assert.Equal("1:15.50", StringUtils.GetTimeString(75.5f));
		// A negative time puts the sign on both fields: -90 seconds is -1 minutes and -30 seconds.
		Assert.Equal("-1:-30.00", StringUtils.GetTimeString(-90f));
		Assert.Equal("2:05", StringUtils.GetTimeStringShort(125.2f));
	}

	[Fact]
	public void TimeDiffStringsCarryOneSign()
	{
		Assert.Equal("-1:15.50", StringUtils.GetTimeDiffString(-75.5f));
		Assert.Equal("+0:00.00", StringUtils.GetTimeDiffString(0f));
		Assert.Equal("-75.00", StringUtils.GetTimeDiffStringShort(-75f));
		Assert.Equal("+2:05.25", StringUtils.GetTimeDiffStringShort(125.25f));
	}
}
