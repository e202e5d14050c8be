/*
 * Fixes the per-user data folder under local application data and the full paths of the JSON files
 * kept there.
 */
using System.IO;

namespace ProjectsTracker;

public static class AppPaths
{
    public static readonly string DataFolder = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "Projects Tracker");

    public static readonly string EntriesFilePath;
    public static readonly string ProjectsFilePath;
    public static readonly string SponsorsFilePath;
    public static readonly string TasksFilePath;
    public static readonly string CompletedTasksFilePath;

    /// <summary>
    /// Runs once, before any field is first used. The DataFolder initializer runs before this body,
    /// so the paths below can be built from it.
    /// </summary>
    static AppPaths()
    {
        // Create the folder up front so everything below can rely on it.
        Directory.CreateDirectory(DataFolder);

        EntriesFilePath = Path.Combine(DataFolder, "entries.json");
        ProjectsFilePath = Path.Combine(DataFolder, "projects.json");
        SponsorsFilePath = Path.Combine(DataFolder, "sponsors.json");
        TasksFilePath = Path.Combine(DataFolder, "tasks.json");
        CompletedTasksFilePath = Path.Combine(DataFolder, "completed_tasks.json");
    }
}
