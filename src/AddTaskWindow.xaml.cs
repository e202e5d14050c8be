/*
 * Lets the user pick a project, see that project's tasks, and add new tasks, each of which is
 * saved to the tasks file and can also be copied into the calendar entries file. The constructor
 * loads the project names into the combo box, dropping blank names and duplicates that differ only
 * in case. It also loads every task into one in-memory list. Each add appends to that list and
 * rewrites the whole tasks file from it. The selected project drives the visible task list through
 * RefreshCurrentTasks, and an arrow button moves the two-column layout between its split and
 * single-frame states.
 */
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;

namespace ProjectsTracker;

public partial class AddTaskWindow : Window
{
    /// <summary>
    /// ApplySplitState turns each state into column widths: Split gives both columns equal star
    /// widths, FrameAFull collapses column B to zero, and FrameBFull collapses column A to zero.
    /// </summary>
    private enum SplitState
    {
        Split,
        FrameAFull,
        FrameBFull
    }

    private List<string> _projects = new();
    /// <summary>
    /// Holds the tasks of every project, not just the one shown, because SubmitTaskButton_Click
    /// saves this whole list over the tasks file. The same list instance is also handed to
    /// TaskDetailsWindow.
    /// </summary>
    private List<ProjectTask> _allTasks = new();
    private SplitState _splitState = SplitState.Split;

    public AddTaskWindow()
    {
        InitializeComponent();

        _projects = StringListStore.Load(AppPaths.ProjectsFilePath)
            .Where(p => !string.IsNullOrWhiteSpace(p))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();
        ProjectComboBox.ItemsSource = _projects;

        _allTasks = ProjectTaskStore.Load(AppPaths.TasksFilePath);
        // Runs after loading so the column widths and the arrow glyph match the starting Split
        // state rather than whatever the markup sets.
        ApplySplitState();
    }

    private void ProjectComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (ProjectComboBox.SelectedItem is string project)
        {
            ProjectTitleLabel.Text = project;
            RefreshCurrentTasks(project);
        }
        else
        {
            ProjectTitleLabel.Text = string.Empty;
            CurrentTasksItemsControl.ItemsSource = null;
        }
    }

    private void RefreshCurrentTasks(string project)
    {
        // Project names are compared ignoring case, so a task stored under "alpha" shows under
        // "Alpha". ToList takes a snapshot, so every later change to _allTasks needs another call
        // here.
        CurrentTasksItemsControl.ItemsSource = _allTasks
            .Where(t => string.Equals(t.ProjectName, project, StringComparison.OrdinalIgnoreCase))
            .ToList();
    }

    private void TaskDetailsButton_Click(object sender, RoutedEventArgs e)
    {
        // The task comes from the DataContext of the clicked button. Any other sender, or any
        // other kind of context, does nothing.
        if (sender is not Button button || button.DataContext is not ProjectTask task)
        {
            return;
        }

        // The dialog gets the same list instance. ShowDialog blocks until it closes, so the
        // refresh below sees any edits it made.
        var dialog = new TaskDetailsWindow(task, _allTasks)
        {
            Owner = this
        };
        dialog.ShowDialog();

        // The task may have been renamed; refresh so the label is up to date.
        if (ProjectComboBox.SelectedItem is string project)
        {
            RefreshCurrentTasks(project);
        }
    }

    private void ToggleArrowButton_Click(object sender, RoutedEventArgs e)
    {
        // From Split the cycle goes to FrameAFull, then alternates between FrameAFull and
        // FrameBFull, so Split is only the starting state. The default arm maps any other value
        // back to Split.
        _splitState = _splitState switch
        {
            SplitState.Split => SplitState.FrameAFull,
            SplitState.FrameAFull => SplitState.FrameBFull,
            SplitState.FrameBFull => SplitState.FrameAFull,
            _ => SplitState.Split
        };
        ApplySplitState();
    }

    private void ApplySplitState()
    {
        switch (_splitState)
        {
            case SplitState.Split:
                FrameAColumn.Width = new GridLength(1, GridUnitType.Star);
                FrameBColumn.Width = new GridLength(1, GridUnitType.Star);
                ToggleArrowButton.Content = "▶";
                break;
            case SplitState.FrameAFull:
                FrameAColumn.Width = new GridLength(1, GridUnitType.Star);
                FrameBColumn.Width = new GridLength(0);
                ToggleArrowButton.Content = "◀";
                // Re-filters the task list when frame A takes the full width, so it shows the
                // current tasks.
                if (ProjectComboBox.SelectedItem is string project)
                {
                    RefreshCurrentTasks(project);
                }
                break;
            case SplitState.FrameBFull:
                FrameAColumn.Width = new GridLength(0);
                FrameBColumn.Width = new GridLength(1, GridUnitType.Star);
                ToggleArrowButton.Content = "▶";
                break;
        }
    }

    private void SubmitTaskButton_Click(object sender, RoutedEventArgs e)
    {
        if (ProjectComboBox.SelectedItem is not string project)
        {
            MessageBox.Show("Select a project first.", "No Project Selected", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        // Whitespace-only names are rejected. The owner and due date may be left empty, which
        // gives an empty string and a null date.
        if (string.IsNullOrWhiteSpace(NewTaskNameTextBox.Text))
        {
            MessageBox.Show("Enter a task name.", "Missing Task Name", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        var task = new ProjectTask
        {
            ProjectName = project,
            TaskName = NewTaskNameTextBox.Text.Trim(),
            DueDate = DueDatePicker.SelectedDate,
            AssignedOwner = AssignedOwnerTextBox.Text.Trim()
        };

        // Appends the task and saves before touching the calendar, so the task is kept even if the
        // calendar write fails.
        _allTasks.Add(task);
        ProjectTaskStore.Save(AppPaths.TasksFilePath, _allTasks);

        RefreshCurrentTasks(project);

        // IsChecked is a nullable bool, so comparing with true treats the indeterminate (null)
        // state as unchecked.
        if (AddToCalendarCheckBox.IsChecked == true)
        {
            AddTaskToCalendar(task);
        }

        // Clear the per-task fields so the next task can be added right away.
        NewTaskNameTextBox.Clear();
        // The project selection is left as it is, so several tasks can be added to one project in
        // a row.
        DueDatePicker.SelectedDate = null;
        AssignedOwnerTextBox.Clear();
        AddToCalendarCheckBox.IsChecked = false;
        NewTaskNameTextBox.Focus();
    }

    /// <summary>
    /// Reads the whole entries file, adds one entry linked to the task by TaskId, and writes it
    /// back. A task with no due date gets today's date, and .Date drops any time of day.
    /// </summary>
    private static void AddTaskToCalendar(ProjectTask task)
    {
        var entries = LoadEntries();
        // Null means the file existed but could not be read, so nothing is written and its entries
        // are kept.
        if (entries == null)
        {
            return;
        }

        entries.Add(new Entry
        {
            Timestamp = (task.DueDate ?? DateTime.Today).Date,
            Text = task.TaskName,
            ProjectName = task.ProjectName,
            TaskId = task.Id
        });
        SaveEntries(entries);
    }

    /// <summary>
    /// A missing file or JSON null yields an empty list. A read error yields null, so the file is
    /// not rewritten without the entries it holds.
    /// </summary>
    private static List<Entry>? LoadEntries()
    {
        try
        {
            if (File.Exists(AppPaths.EntriesFilePath))
            {
                var json = File.ReadAllText(AppPaths.EntriesFilePath);
                return JsonSerializer.Deserialize<List<Entry>>(json) ?? new List<Entry>();
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show("Could not load calendar entries:\n" + ex.Message, "Load Error", MessageBoxButton.OK, MessageBoxImage.Warning);
            return null;
        }

        // With no file yet, an empty list comes back, and the save that follows creates the file.
        return new List<Entry>();
    }

    private static void SaveEntries(List<Entry> entries)
    {
        try
        {
            var options = new JsonSerializerOptions { WriteIndented = true };
            var json = JsonSerializer.Serialize(entries, options);
            File.WriteAllText(AppPaths.EntriesFilePath, json);
        }
        catch (Exception ex)
        {
            // Only reports the error. The task itself has already been written to the tasks file.
            MessageBox.Show("Could not add task to the calendar:\n" + ex.Message, "Save Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }
}
