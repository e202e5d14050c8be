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
    // Lists handed out after a failed load. Save leaves the file as it is for these, so a read
    // error never ends in the file being replaced by what such a list holds.
    private static readonly HashSet<List<CompletedTask>> UnreadLists = new(ReferenceEqualityComparer.Instance);

    /// <summary>
    /// A missing file, JSON null and a read error all return an empty list. After a read error
    /// it is one that Save will not write, so the unread file is kept.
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
            var unread = new List<CompletedTask>();
            UnreadLists.Add(unread);
            return unread;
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
            if (UnreadLists.Contains(tasks))
            {
                throw new IOException(Path.GetFileName(filePath) + " could not be loaded, so it was left unchanged.");
            }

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
