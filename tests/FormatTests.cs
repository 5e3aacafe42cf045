using Xunit;

public class FormatTests
{
    [Fact]
    public void LapTimesFormatAsMinutesSecondsAndHundredths()
    {
        Assert.Equal("01:15.50", Defines.TimeTextFormat(75.5f));
        Assert.Equal("00:59.99", Defines.TimeTextFormat(59.999f));     // hundredths floored, not rounded up
        Assert.Equal("125:00.00", Defines.TimeTextFormat(7500f));      // no hours
        Assert.Equal(" 01:15.50", Defines.BestLapTimeTextFormat(75.5f));
        // the ranking's laps (ms) read as the result showed them (seconds)
        Assert.Equal("01:15.50", Defines.TimeTextFormatLaps(75500));
        Assert.Equal("00:01.20", Defines.TimeTextFormatLaps(Defines.TimeToMilliseconds(1.2f)));
        Assert.Equal("00:00.29", Defines.TimeTextFormatLaps(290));
        Assert.Equal("60:00.00", Defines.TimeTextFormatLaps(3600000));
        // play time: ms and seconds to hours, minutes, seconds
        Assert.Equal("01h 02m 03s", Defines.TimeTextFormat(3723000L));
        Assert.Equal("01h 02m 03s", Defines.TimeTextFormat2(3723.9));
    }
}
