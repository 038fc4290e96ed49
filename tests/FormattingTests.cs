/*
 * Checks the time and big-number strings that _Cn produces against fixed expected text.
 */
using System.Globalization;
using Xunit;

// The game's own number and time formatting (_Cn), as the menus and the shop print it.
public class FormattingTests
{
    public FormattingTests()
    {
        // xUnit builds a new instance for each test, so every test runs with the invariant
        // culture's comma grouping and dot decimal that "9,999" and "12.3 K" expect.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
    }

    [Fact]
    public void TimeKeepsHoursAndMinutesAndCountsWholeDaysAsHours()
    {
        // 3725 s is 1 h 2 m 5 s.
        Assert.Equal("01h 02m 05s", _Cn.TransformFloatIntoTime(3725f, true, true));
        Assert.Equal("1h 2m ", _Cn.TransformFloatIntoTime(3725f));
        Assert.Equal("25h 0m ", _Cn.TransformFloatIntoTime(90000f));
    }

    [Fact]
    public void BigNumbersAreShortenedFromTheLimitOn()
    {
        Assert.Equal("9,999", _Cn.BigNumberFormatted(9999));
        Assert.Equal("12.3 K", _Cn.BigNumberFormatted(12345));
        Assert.Equal("2.5 M", _Cn.BigNumberFormatted(2500000));
        Assert.Equal("2500.0 K", _Cn.BigNumberFormatted(2500000, _Cn.digits_5, true));
    }
}
