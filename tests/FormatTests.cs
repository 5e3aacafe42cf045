using Xunit;

public class FormatTests
{
    [Fact]
    public void LapTimesFormatAsMinutesSecondsAndHundredths()
    {
        Assert.Equal("01:15.50", Defines.TimeTextFormat(75.5f));
        Assert.Equal("01:15.50", Defines.TimeTextFormatLaps(75500));
        Assert.Equal("60:00.00", Defines.TimeTextFormatLaps(3600000));
        Assert.Equal("01h 02m 03s", Defines.TimeTextFormat(3723000L));
    }
}
