using System.Text.Json.Serialization;

namespace ProjectsTracker;

/// <summary>
/// One line on today's list or the calendar, stored in entries.json. The [JsonIgnore] members are
/// computed on read and never written.
/// </summary>
public class Entry
{
    public DateTime Timestamp { get; set; }

    public string Text { get; set; } = string.Empty;

    public string ProjectName { get; set; } = string.Empty;

    public string SponsorName { get; set; } = string.Empty;

    /// <summary>
    /// When the property is absent from the JSON, the initializer value stands.
    /// </summary>
    public string Priority { get; set; } = "Normal";

    // Checked off when the work is done. Defaults to false, so entries written
    // before it existed load unchanged.
    public bool IsCompleted { get; set; }

    // The task this entry was added from, if any.
    public Guid? TaskId { get; set; }

    // Time logged against this entry, in hours.
    public double Hours { get; set; }

    [JsonIgnore]
    public string DisplayText
    {
        // Example: Text "Draft", project "Alpha", no sponsor gives "Draft  [Alpha]". With both
        // tags blank, only Text is returned.
        get
        {
            var tags = new List<string>();
            if (!string.IsNullOrWhiteSpace(ProjectName)) tags.Add(ProjectName);
            if (!string.IsNullOrWhiteSpace(SponsorName)) tags.Add(SponsorName);
            string tagText = tags.Count > 0 ? $"  [{string.Join(", ", tags)}]" : string.Empty;
            return $"{Text}{tagText}";
        }
    }

    [JsonIgnore]
    public string HoursDisplay => TimeFormat.HoursAndMinutes(Hours);
}
