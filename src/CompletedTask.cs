using System.IO;
using System.Text.Json;
using System.Windows;

namespace ProjectsTracker;

// A task that was checked off, kept as a record of what got done.
public class CompletedTask
{
    public string ProjectName { get; set; } = string.Empty;
    public string TaskName { get; set; } = string.Empty;
    public DateTime CompletedDate { get; set; }
}

/// <summary>
/// Stores the whole list as one JSON array. Errors go to a message box and are not rethrown.
/// </summary>
public static class CompletedTaskStore
{
    /// <summary>
    /// A missing file, JSON null and a read error all return an empty list, so callers cannot tell
    /// "none yet" from a failure.
    /// </summary>
    public static List<CompletedTask> Load(string filePath)
    {
        try
        {
            if (File.Exists(filePath))
            {
                var json = File.ReadAllText(filePath);
                return JsonSerializer.Deserialize<List<CompletedTask>>(json) ?? new();
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show("Could not load completed tasks:\n" + ex.Message, "Load Error", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        return new();
    }

    /// <summary>
    /// Replaces the file's entire contents with the given list.
    /// </summary>
    public static void Save(string filePath, List<CompletedTask> tasks)
    {
        try
        {
            var options = new JsonSerializerOptions { WriteIndented = true };
            var json = JsonSerializer.Serialize(tasks, options);
            File.WriteAllText(filePath, json);
        }
        catch (Exception ex)
        {
            MessageBox.Show("Could not save completed tasks:\n" + ex.Message, "Save Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
