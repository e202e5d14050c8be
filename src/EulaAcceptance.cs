using System.IO;
using System.Text.Json;

namespace ProjectsTracker;

// Records which version of the EULA the user has agreed to, and when.
// Bump CurrentVersion (and edit the embedded EULA.txt) whenever the agreement changes,
// and the user will be asked to agree again on the next launch.
public class EulaAcceptance
{
    public const string CurrentVersion = "1.0";

    public string Version { get; set; } = string.Empty;
    public DateTime AcceptedOn { get; set; }

    /// <summary>
    /// Reading AppPaths.DataFolder runs AppPaths' static constructor, so the folder exists before
    /// the write.
    /// </summary>
    private static string FilePath => Path.Combine(AppPaths.DataFolder, "eula_accepted.json");

    /// <summary>
    /// Exact string match against CurrentVersion. A missing file, bad JSON or any other version
    /// returns false, and the agreement is shown.
    /// </summary>
    public static bool HasAcceptedCurrentVersion()
    {
        try
        {
            if (!File.Exists(FilePath))
                return false;

            var json = File.ReadAllText(FilePath);
            var record = JsonSerializer.Deserialize<EulaAcceptance>(json);
            return record?.Version == CurrentVersion;
        }
        catch
        {
            return false; // unreadable record → ask again
        }
    }

    /// <summary>
    /// AcceptedOn is local time.
    /// </summary>
    public static void RecordAcceptance()
    {
        var record = new EulaAcceptance
        {
            Version = CurrentVersion,
            AcceptedOn = DateTime.Now
        };

        // Errors are swallowed so startup continues after the user accepts.
        try
        {
            var options = new JsonSerializerOptions { WriteIndented = true };
            File.WriteAllText(FilePath, JsonSerializer.Serialize(record, options));
        }
        catch
        {
            // A failure to record just means we ask again next launch — harmless.
        }
    }
}
