/*
 * Pins TimeFormat's rounding and the text forms its parser accepts and refuses, and checks that
 * parsing what HoursAndMinutes writes gives back the hours.
 */
using Xunit;

namespace ProjectsTracker.Tests;

public class TimeFormatTests
{
    /// <summary>
    /// 1.999 h is 119.94 minutes, which rounds up to 120 and carries into the hour; half a minute
    /// rounds away from zero to one.
    /// </summary>
    [Theory]
    [InlineData(1.5, "1h 30m")]
    [InlineData(0, "0h 00m")]
    [InlineData(0.25, "0h 15m")]
    [InlineData(26 + 5 / 60.0, "26h 05m")]
    [InlineData(1.999, "2h 00m")]
    [InlineData(0.5 / 60, "0h 01m")]
    public void HoursAndMinutes_rounds_to_the_nearest_minute(double hours, string expected)
    {
        Assert.Equal(expected, TimeFormat.HoursAndMinutes(hours));
    }

    /// <summary>
    /// The eleven-digit cases check that large hour counts parse without overflow.
    /// </summary>
    [Theory]
    [InlineData("1h 30m", 1.5)]
    [InlineData("1h30m", 1.5)]
    [InlineData("1H 30M", 1.5)]
    [InlineData("1h", 1.0)]
    [InlineData("30m", 0.5)]
    [InlineData("90m", 1.5)]
    [InlineData("1:30", 1.5)]
    [InlineData("0:45", 0.75)]
    [InlineData("1.5", 1.5)]
    [InlineData("2", 2.0)]
    [InlineData("  1h 15m  ", 1.25)]
    [InlineData("99999999999h", 99999999999.0)]
    [InlineData("99999999999:30", 99999999999.5)]
    public void TryParseHoursMinutes_accepts_each_form(string text, double expected)
    {
        // Compared to nine decimal places, since fractions such as 5/60 are not exact in binary.
        Assert.Equal(expected, TimeFormat.TryParseHoursMinutes(text)!.Value, 9);
    }

    /// <summary>
    /// "1,5" fails because only a point is read as the decimal separator, and "1.5h" fails because
    /// the h form takes whole numbers only.
    /// </summary>
    [Theory]
    [InlineData("")]
    [InlineData("   ")]
    [InlineData("-1")]
    [InlineData("-1h")]
    [InlineData("1:60")]
    [InlineData("1,5")]
    [InlineData("1.5h")]
    [InlineData("h m")]
    [InlineData("abc")]
    public void TryParseHoursMinutes_rejects_other_text(string text)
    {
        Assert.Null(TimeFormat.TryParseHoursMinutes(text));
    }

    [Fact]
    public void TryParseHoursMinutes_reads_back_what_HoursAndMinutes_writes()
    {
        foreach (double hours in new[] { 0, 0.25, 1.5, 7.75, 26 + 5 / 60.0 })
        {
            Assert.Equal(hours, TimeFormat.TryParseHoursMinutes(TimeFormat.HoursAndMinutes(hours))!.Value, 9);
        }
    }
}
