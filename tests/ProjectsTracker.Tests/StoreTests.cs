/*
 * Round-trips each JSON store through a file in its own empty folder, and checks the failure rules
 * they share. Missing or null files load empty, malformed ones load empty with a warning, and
 * failed saves show an error. A task list loaded from a malformed file is not saved over that
 * file. Messages are seen through the last-message record kept by the MessageBox test double.
 */
using System.Text.Json;
using System.Windows;
using Xunit;

namespace ProjectsTracker.Tests;

public class StoreTests
{
    [Fact]
    public void ProjectTaskStore_save_then_load_gives_the_same_tasks()
    {
        string path = TestDataFolder.NewFilePath("tasks.json");
        var tasks = new List<ProjectTask>
        {
            new() { ProjectName = "Alpha", TaskName = "Draft", AssignedOwner = "Sam", DueDate = new DateTime(2026, 12, 14), Details = "First pass",
                    Subtasks = { new Subtask { Text = "Outline", IsDone = true } } },
            new() { ProjectName = "Beta", TaskName = "Review" }
        };

        ProjectTaskStore.Save(path, tasks);

        // Comparing serialized forms checks every member, subtasks included, in one assert.
        Assert.Equal(JsonSerializer.Serialize(tasks), JsonSerializer.Serialize(ProjectTaskStore.Load(path)));
    }

    [Fact]
    public void StringListStore_save_then_load_keeps_order_duplicates_and_spacing()
    {
        string path = TestDataFolder.NewFilePath("projects.json");
        // Padded and repeated names check that the store neither trims, sorts nor removes
        // duplicates.
        var items = new List<string> { "Zeta", " Alpha ", "Zeta" };

        StringListStore.Save(path, items);

        Assert.Equal(items, StringListStore.Load(path));
    }

    [Fact]
    public void CompletedTaskStore_save_then_load_gives_the_same_records()
    {
        string path = TestDataFolder.NewFilePath("completed_tasks.json");
        var records = new List<CompletedTask> { new() { ProjectName = "Alpha", TaskName = "Draft", CompletedDate = new DateTime(2026, 12, 14) } };

        CompletedTaskStore.Save(path, records);

        Assert.Equal(JsonSerializer.Serialize(records), JsonSerializer.Serialize(CompletedTaskStore.Load(path)));
    }

    [Fact]
    public void ProjectTaskStore_handles_missing_null_malformed_and_unwritable_files()
    {
        AssertFailureRules(ProjectTaskStore.Load, path => ProjectTaskStore.Save(path, new List<ProjectTask>()));
    }

    [Fact]
    public void StringListStore_handles_missing_null_malformed_and_unwritable_files()
    {
        AssertFailureRules(StringListStore.Load, path => StringListStore.Save(path, new List<string>()));
    }

    [Fact]
    public void CompletedTaskStore_handles_missing_null_malformed_and_unwritable_files()
    {
        AssertFailureRules(CompletedTaskStore.Load, path => CompletedTaskStore.Save(path, new List<CompletedTask>()));
    }

    [Fact]
    public void Task_stores_leave_a_file_they_could_not_read_unchanged_when_its_list_is_saved()
    {
        AssertUnreadFileKept(ProjectTaskStore.Load, ProjectTaskStore.Save, new ProjectTask { ProjectName = "Alpha", TaskName = "Draft" });
        AssertUnreadFileKept(CompletedTaskStore.Load, CompletedTaskStore.Save, new CompletedTask { ProjectName = "Alpha", TaskName = "Draft" });
    }

    /// <summary>
    /// A list loaded from a malformed file, once added to, is not saved over that file: the save
    /// shows an error instead.
    /// </summary>
    private static void AssertUnreadFileKept<T>(Func<string, List<T>> load, Action<string, List<T>> save, T item)
    {
        string path = TestDataFolder.NewFilePath("data.json");
        File.WriteAllText(path, "[ not json");
        var list = load(path);
        // Adding an item gives the save content to write, so finding the file unchanged afterwards
        // shows the write was withheld.
        list.Add(item);
        save(path, list);
        Assert.Equal("[ not json", File.ReadAllText(path));
        // The error comes from the save, since loading a malformed file shows a warning instead.
        Assert.Equal(MessageBoxImage.Error, MessageBox.LastImage);
    }

    /// <summary>
    /// A missing file and JSON null load as an empty list with no message; a malformed file loads
    /// as an empty list with a warning; a failed save shows an error and does not throw.
    /// </summary>
    private static void AssertFailureRules<T>(Func<string, List<T>> load, Action<string> save)
    {
        string path = TestDataFolder.NewFilePath("data.json");
        // LastMessage is static and shared by every test, so it is cleared before checking that
        // the first loads raise nothing.
        MessageBox.LastMessage = null;

        // The fresh folder is empty, so this first load reads a file that does not exist.
        Assert.Empty(load(path));
        File.WriteAllText(path, "null");
        Assert.Empty(load(path));
        Assert.Null(MessageBox.LastMessage);

        File.WriteAllText(path, "[ not json");
        Assert.Empty(load(path));
        Assert.NotNull(MessageBox.LastMessage);
        Assert.Equal(MessageBoxImage.Warning, MessageBox.LastImage);

        // Cleared again so the asserts below see only the save's message.
        MessageBox.LastMessage = null;
        // The target sits in a folder that is never created, so the write fails.
        save(Path.Combine(path + ".missing-folder", "data.json"));
        Assert.NotNull(MessageBox.LastMessage);
        Assert.Equal(MessageBoxImage.Error, MessageBox.LastImage);
    }
}
