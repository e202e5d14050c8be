/*
 * A year and month pair whose ToString returns its display label.
 */
namespace ProjectsTracker;

public class MonthOption
{
    public int Year { get; set; }
    public int Month { get; set; }
    public string DisplayLabel { get; set; } = string.Empty;

    public override string ToString() => DisplayLabel;
}
