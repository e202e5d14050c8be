/*
 * Lists every saved task grouped by project and uses the list's selection as today's checklist:
 * selecting a task adds an entry dated today, and deselecting it removes that entry when nothing
 * has been logged against it. Entries are read once in the constructor, changed in memory, and the
 * whole entries file is rewritten after each change. _isLoading silences the selection handler
 * while the code changes the selection itself. After the window closes, EntriesChanged tells the
 * opener whether an entries save was attempted.
 */
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ProjectsTracker;

public partial class AllTasksWindow : Window
{
    /// <summary>
    /// Becomes true as soon as a selection change alters the in-memory entries and a save is
    /// attempted, even if that save then reports an error.
    /// </summary>
    public bool EntriesChanged { get; private set; }

    private List<Entry> _entries = new();
    // Set when entries.json could not be read, so SaveEntries leaves the file as it is.
    private bool _entriesLoadFailed;
    /// <summary>
    /// Starts true so the preselection in the constructor does not add entries or show messages.
    /// </summary>
    private bool _isLoading = true;

    public AllTasksWindow()
    {
        InitializeComponent();
        LoadEntries();

        // Sorts by project ignoring case, then by due date with undated tasks last (treated as
        // MaxValue), then by name. Sorting by project first keeps the groups in the same order as
        // the projects.
        var tasks = ProjectTaskStore.Load(AppPaths.TasksFilePath)
            .OrderBy(task => task.ProjectName, StringComparer.OrdinalIgnoreCase)
            .ThenBy(task => task.DueDate ?? DateTime.MaxValue)
            .ThenBy(task => task.TaskName, StringComparer.OrdinalIgnoreCase)
            .ToList();

        bool hasTasks = tasks.Count > 0;
        TasksListBox.Visibility = hasTasks ? Visibility.Visible : Visibility.Collapsed;
        NoTasksLabel.Visibility = hasTasks ? Visibility.Collapsed : Visibility.Visible;

        // Group by project to match the on-screen arrangement.
        var view = CollectionViewSource.GetDefaultView(tasks);
        view.GroupDescriptions.Add(new PropertyGroupDescription(nameof(ProjectTask.ProjectName)));
        TasksListBox.ItemsSource = view;

        // Pre-select tasks already added to today's list so they show as checked.
        foreach (var task in tasks.Where(IsOnToday))
        {
            TasksListBox.SelectedItems.Add(task);
        }

        _isLoading = false;
    }

    private bool IsOnToday(ProjectTask task)
    {
        // An entry counts only if its TaskId matches and its date is today. An entry with a null
        // TaskId never matches.
        return _entries.Any(entry => entry.TaskId == task.Id && entry.Timestamp.Date == DateTime.Today);
    }

    private void TasksListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (_isLoading)
        {
            return;
        }

        bool hasChanges = false;
        var alreadyAdded = new List<ProjectTask>();

        foreach (var task in e.AddedItems.OfType<ProjectTask>())
        {
            // A task already on today's list gets no second entry and is named in the message
            // below.
            if (IsOnToday(task))
            {
                alreadyAdded.Add(task);
                continue;
            }

            _entries.Add(new Entry
            {
                Timestamp = DateTime.Today,
                Text = task.TaskName,
                ProjectName = task.ProjectName,
                Priority = "Normal",
                TaskId = task.Id
            });
            hasChanges = true;
        }

        // Deselecting only clears the entry if it has no time logged and isn't
        // already checked off; otherwise it just stays on today's list.
        var stayed = new List<ProjectTask>();
        foreach (var task in e.RemovedItems.OfType<ProjectTask>())
        {
            var matching = _entries
                .Where(entry => entry.TaskId == task.Id && entry.Timestamp.Date == DateTime.Today)
                .ToList();

            // Only entries that are not completed and have no hours are removed. For example, an
            // entry with 0.5 hours logged stays.
            var cleared = matching.Where(entry => !entry.IsCompleted && entry.Hours <= 0).ToList();

            foreach (var entry in cleared)
            {
                _entries.Remove(entry);
                hasChanges = true;
            }

            // If any matching entry was kept, the task is reselected. With no matching entries,
            // both counts are 0 and nothing is reselected.
            if (cleared.Count < matching.Count)
            {
                stayed.Add(task);
            }
        }

        // One save covers every add and removal from this event.
        if (hasChanges)
        {
            SaveEntries();
            EntriesChanged = true;
        }

        if (alreadyAdded.Count > 0)
        {
            string names = string.Join("\n", alreadyAdded.Select(task => $"{task.ProjectName}: {task.TaskName}"));
            MessageBox.Show($"This task already exists today:\n\n{names}", "Task Already Added", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        if (stayed.Count > 0)
        {
            // Without the guard, reselecting would re-enter this handler, where IsOnToday is true,
            // and the "already exists" message would appear as well.
            _isLoading = true;
            foreach (var task in stayed)
            {
                TasksListBox.SelectedItems.Add(task);
            }
            _isLoading = false;

            MessageBox.Show(
                "That task already has time logged or is checked off today, so it stays on today's list.\n\nTo remove it, drag it to the trash can on the main window.",
                "All Tasks",
                MessageBoxButton.OK,
                MessageBoxImage.Information);
        }
    }

    private void LoadEntries()
    {
        try
        {
            if (File.Exists(AppPaths.EntriesFilePath))
            {
                var json = File.ReadAllText(AppPaths.EntriesFilePath);
                _entries = JsonSerializer.Deserialize<List<Entry>>(json) ?? new();
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show("Could not load entries:\n" + ex.Message, "Load Error", MessageBoxButton.OK, MessageBoxImage.Warning);
            // The in-memory list is empty, so writing it would wipe out the entries the file still
            // holds. The flag makes every save refuse.
            _entriesLoadFailed = true;
            _entries = new();
        }
    }

    private void SaveEntries()
    {
        try
        {
            if (_entriesLoadFailed)
            {
                // Thrown into its own catch so the refusal shows the same Save Error dialog.
                throw new IOException("The saved entries could not be loaded, so the file was left unchanged.");
            }

            var options = new JsonSerializerOptions { WriteIndented = true };
            var json = JsonSerializer.Serialize(_entries, options);
            File.WriteAllText(AppPaths.EntriesFilePath, json);
        }
        catch (Exception ex)
        {
            MessageBox.Show("Could not save entries:\n" + ex.Message, "Save Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private void DoneButton_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }
}
