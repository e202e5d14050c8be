/*
 * Checks Entry's derived display members and its JSON form: the computed DisplayText and
 * HoursDisplay must stay out of the serialized text, and the stored members must survive a round
 * trip.
 */
using System.Text.Json;
using Xunit;

namespace ProjectsTracker.Tests;

public class EntryTests
{
    [Fact]
    public void DisplayText_tags_the_text_with_project_and_sponsor()
    {
        Assert.Equal("Draft  [Alpha, Acme]", new Entry { Text = "Draft", ProjectName = "Alpha", SponsorName = "Acme" }.DisplayText);
        // A whitespace-only project name is dropped from the tag, leaving only the sponsor.
        Assert.Equal("Draft  [Acme]", new Entry { Text = "Draft", ProjectName = " ", SponsorName = "Acme" }.DisplayText);
        // With neither project nor sponsor set, no bracket is added.
        Assert.Equal("Draft", new Entry { Text = "Draft" }.DisplayText);
    }

    [Fact]
    public void HoursDisplay_shows_hours_and_minutes()
    {
        Assert.Equal("1h 30m", new Entry { Hours = 1.5 }.HoursDisplay);
    }

    [Fact]
    public void Json_round_trip_keeps_stored_members_and_leaves_out_computed_ones()
    {
        var entry = new Entry
        {
            Timestamp = new DateTime(2026, 12, 14, 9, 30, 0),
            Text = "Draft",
            ProjectName = "Alpha",
            SponsorName = "Acme",
            Priority = "High",
            IsCompleted = true,
            TaskId = Guid.NewGuid(),
            Hours = 2.25
        };

        string json = JsonSerializer.Serialize(entry);
        var loaded = JsonSerializer.Deserialize<Entry>(json)!;

        Assert.DoesNotContain(nameof(Entry.DisplayText), json);
        Assert.DoesNotContain(nameof(Entry.HoursDisplay), json);
        // Comparing the two serializations checks every stored member in one assert.
        Assert.Equal(JsonSerializer.Serialize(entry), JsonSerializer.Serialize(loaded));
        // JSON with no Priority member loads as "Normal".
        Assert.Equal("Normal", JsonSerializer.Deserialize<Entry>("{\"Text\":\"Old\"}")!.Priority);
    }
}
