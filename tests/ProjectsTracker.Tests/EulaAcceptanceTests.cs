/*
 * Takes the acceptance record through missing, freshly recorded, other-version and unreadable
 * states; only the freshly recorded one counts as accepted.
 */
using System.Text.Json;
using Xunit;

namespace ProjectsTracker.Tests;

public class EulaAcceptanceTests
{
    [Fact]
    public void Only_a_recorded_acceptance_of_the_current_version_counts()
    {
        string recordPath = Path.Combine(AppPaths.DataFolder, "eula_accepted.json");
        // Makes sure the delete below lands in the temporary test folder, not the user's data.
        Assert.StartsWith(TestDataFolder.Root, recordPath);
        File.Delete(recordPath);

        Assert.False(EulaAcceptance.HasAcceptedCurrentVersion());

        EulaAcceptance.RecordAcceptance();
        Assert.True(EulaAcceptance.HasAcceptedCurrentVersion());

        File.WriteAllText(recordPath, JsonSerializer.Serialize(new EulaAcceptance { Version = "0.9", AcceptedOn = DateTime.Now }));
        Assert.False(EulaAcceptance.HasAcceptedCurrentVersion());

        // Malformed JSON reads as not accepted.
        File.WriteAllText(recordPath, "{ not json");
        Assert.False(EulaAcceptance.HasAcceptedCurrentVersion());
    }
}
