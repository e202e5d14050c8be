using System.Globalization;
using System.Text.RegularExpressions;

namespace ProjectsTracker;

/// <summary>
/// Converts logged hours to and from the text shown in the time fields.
/// </summary>
public static class TimeFormat
{
    private static readonly Regex HoursMinutesPattern =
        new(@"^(?:(\d+)\s*h)?\s*(?:(\d+)\s*m)?$", RegexOptions.IgnoreCase);

    private static readonly Regex ClockPattern = new(@"^(\d+):(\d{1,2})$");

    /// <summary>
    /// Rounds to the nearest whole minute. For example, 1.5 gives "1h 30m" and 1.999 gives "2h 00m".
    /// Hours keep counting past 24, as on the stopwatch.
    /// </summary>
    public static string HoursAndMinutes(double hours)
    {
        long totalMinutes = (long)Math.Round(hours * 60, MidpointRounding.AwayFromZero);
        return $"{totalMinutes / 60}h {totalMinutes % 60:D2}m";
    }

    /// <summary>
    /// Accepts "1h 30m" (also "1h30m", "1h" or "30m"), "1:30" and plain decimal hours such as "1.5".
    /// Returns null for blank, negative or unreadable text. Reads back what HoursAndMinutes writes.
    /// </summary>
    public static double? TryParseHoursMinutes(string text)
    {
        if (string.IsNullOrWhiteSpace(text)) return null;
        text = text.Trim();

        Match match = HoursMinutesPattern.Match(text);
        if (match.Success && (match.Groups[1].Success || match.Groups[2].Success))
        {
            // Read as double, so a long run of digits cannot overflow.
            double hours = match.Groups[1].Success ? double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture) : 0;
            double minutes = match.Groups[2].Success ? double.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture) : 0;
            return hours + minutes / 60.0;
        }

        match = ClockPattern.Match(text);
        if (match.Success)
        {
            int minutes = int.Parse(match.Groups[2].Value);
            return minutes <= 59 ? double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture) + minutes / 60.0 : null;
        }

        // No sign is allowed, so negative values are refused.
        return double.TryParse(text, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out double decimalHours)
            ? decimalHours
            : null;
    }
}
