/*
 * Checks how ProjectTask.DetailsLabel joins the due date and owner.
 */
using System.Globalization;
using Xunit;

namespace ProjectsTracker.Tests;

public class ProjectTaskTests
{
    [Fact]
    public void DetailsLabel_joins_due_date_and_owner_and_leaves_out_missing_parts()
    {
        // Invariant culture keeps the month abbreviation as "Dec" whatever the machine's culture.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        var due = new DateTime(2026, 12, 14);

        Assert.Equal("Due Dec 14, 2026   •   Owner: Sam", new ProjectTask { DueDate = due, AssignedOwner = "Sam" }.DetailsLabel);
        // A whitespace-only owner counts as missing, so no separator is added.
        Assert.Equal("Due Dec 14, 2026", new ProjectTask { DueDate = due, AssignedOwner = "  " }.DetailsLabel);
        Assert.Equal("Owner: Sam", new ProjectTask { AssignedOwner = "Sam" }.DetailsLabel);
        Assert.Equal(string.Empty, new ProjectTask().DetailsLabel);
    }
}
