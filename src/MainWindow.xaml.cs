/*
 * The window keeps every time entry and every project task in memory, loaded from the JSON files
 * under AppPaths, and lists the entries of the calendar's selected date. Each edit (adding from a
 * task button or the text box, ticking COMPLETE, setting hours, dropping on the trash) changes
 * _entries, calls SaveEntries, then RefreshOutput for the selected date. Dialogs opened from the
 * menu are modal, and once they close the window reloads the affected lists from disk before
 * refreshing. Completing an entry removes its linked task from the tasks file and appends a record
 * to the completed-tasks file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Windows.Controls;

namespace ProjectsTracker;

public partial class MainWindow : System.Windows.Window
{
    /// <summary>
    /// Entries for all dates; RefreshOutput filters them by day. LoadEntries replaces this list
    /// with a new one, so the list box only sees the new list after the next RefreshOutput.
    /// </summary>
    private List<Entry> _entries = new();
    // Set while entries.json could not be read, so SaveEntries leaves the file as it is.
    private bool _entriesLoadFailed;
    private List<string> _projects = new();
    private List<string> _sponsors = new();
    /// <summary>
    /// Open tasks of every project; RefreshAvailableTasks shows only those of the selected project,
    /// and a task leaves this list when an entry linked to it is completed.
    /// </summary>
    private List<ProjectTask> _projectTasks = new();

    // Drag and drop of entries from OutputListBox onto the Trash target deletes them.
    private System.Windows.Point _dragStartPoint;

    public MainWindow()
    {
        InitializeComponent();
        // Entries load first because RefreshOutput at the end of the constructor reads them. No
        // project is selected yet, so LoadProjectTasks starts with an empty task list.
        LoadEntries();
        LoadProjectsAndSponsors();
        LoadProjectTasks();

        // The icon shows the day of the month, such as "7" on the 7th, and is set only when the
        // window is built.
        CalendarIconDayText.Text = DateTime.Today.Day.ToString();

        // Initialize the calendar to today and show today's entries.
        EntryCalendar.SelectedDate = DateTime.Today;
        RefreshOutput(DateTime.Today);
    }

    /// <summary>
    /// A missing file is not an error and leaves _entries as it was. A file holding JSON null
    /// becomes an empty list.
    /// </summary>
    private void LoadEntries()
    {
        // Clearing the flag first means one successful load is enough to allow saving again.
        _entriesLoadFailed = false;
        try
        {
            if (File.Exists(AppPaths.EntriesFilePath))
            {
                string json = File.ReadAllText(AppPaths.EntriesFilePath);
                _entries = JsonSerializer.Deserialize<List<Entry>>(json) ?? new List<Entry>();
            }
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show(
                "Could not load saved entries:\n" + ex.Message,
                "Load Error",
                System.Windows.MessageBoxButton.OK,
                System.Windows.MessageBoxImage.Warning);
            // On a read failure the file on disk is left as is, and SaveEntries does not rewrite it
            // until a later load succeeds.
            _entriesLoadFailed = true;
            _entries = new List<Entry>();
        }
    }

    /// <summary>
    /// The whole list is written indented over the file on every save. A failure, including the
    /// load-failed guard below, only shows a message, and the in-memory change stays.
    /// </summary>
    private void SaveEntries()
    {
        try
        {
            if (_entriesLoadFailed)
            {
                // Caught just below, so the user sees this reason in the save error message.
                throw new IOException("The saved entries could not be loaded, so the file was left unchanged.");
            }

            string json = JsonSerializer.Serialize(_entries, new JsonSerializerOptions
            {
                WriteIndented = true
            });
            File.WriteAllText(AppPaths.EntriesFilePath, json);
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show(
                "Could not save entry:\n" + ex.Message,
                "Save Error",
                System.Windows.MessageBoxButton.OK,
                System.Windows.MessageBoxImage.Error);
        }
    }

    /// <summary>
    /// Both lists are read again from disk each time, and the current project choice is kept only
    /// if that name still exists.
    /// </summary>
    private void LoadProjectsAndSponsors()
    {
        _projects = StringListStore.Load(AppPaths.ProjectsFilePath);
        _sponsors = StringListStore.Load(AppPaths.SponsorsFilePath);

        // The selection is captured before ItemsSource is replaced and put back only when the
        // reloaded list still contains it.
        string? selected = ProjectComboBox.SelectedItem as string;
        ProjectComboBox.ItemsSource = _projects;

        if (selected != null && _projects.Contains(selected))
        {
            ProjectComboBox.SelectedItem = selected;
        }
    }

    private void LoadProjectTasks()
    {
        _projectTasks = ProjectTaskStore.Load(AppPaths.TasksFilePath);
        RefreshAvailableTasks(ProjectComboBox.SelectedItem as string);
    }

    /// <summary>
    /// Project names match case-insensitively, so tasks stored under "alpha" appear for "Alpha". A
    /// null or empty project clears the list instead of showing every task.
    /// </summary>
    private void RefreshAvailableTasks(string? project)
    {
        if (string.IsNullOrEmpty(project))
        {
            AvailableTasksItemsControl.ItemsSource = null;
            return;
        }

        AvailableTasksItemsControl.ItemsSource = _projectTasks
            .Where(t => string.Equals(t.ProjectName, project, StringComparison.OrdinalIgnoreCase))
            .ToList();
    }

    private void ProjectsMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        var window = new ProjectsWindow { Owner = this };
        window.ShowDialog();
        // Runs after the dialog closes, picking up names the dialog may have written to disk.
        LoadProjectsAndSponsors();
    }

    private void SponsorMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        var window = new SponsorWindow { Owner = this };
        window.ShowDialog();
        LoadProjectsAndSponsors();
    }

    private void HoursMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        var window = new HoursWindow { Owner = this };
        window.ShowDialog();
        // Entries are reloaded from disk rather than kept, so changes the dialog made to the file
        // are shown.
        LoadEntries();
        if (EntryCalendar.SelectedDate is DateTime selected)
        {
            RefreshOutput(selected);
        }
    }

    private void WeeklyTasksMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        // Nothing is reloaded afterwards; this window only shows the task list.
        var window = new TaskListWindow(weekly: true) { Owner = this };
        window.ShowDialog();
    }

    private void MonthlyTasksMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        var window = new TaskListWindow(weekly: false) { Owner = this };
        window.ShowDialog();
    }

    private void AddTasksMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        var window = new AddTaskWindow { Owner = this };
        window.ShowDialog();
        // Tasks and entries are both reloaded, since the dialog may have written either file.
        LoadProjectTasks();
        LoadEntries();
        if (EntryCalendar.SelectedDate is DateTime selected)
        {
            RefreshOutput(selected);
        }
    }

    private void ViewAllTasksMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        var window = new AllTasksWindow { Owner = this };
        window.ShowDialog();

        // The file is reloaded only when the dialog reports changed entries.
        if (!window.EntriesChanged)
        {
            return;
        }

        LoadEntries();

        DateTime? currentlyShownDate = EntryCalendar.SelectedDate?.Date;
        // Comparing the date part sends the view to today. Changing SelectedDate raises
        // SelectedDatesChanged, which refreshes the list and headers. If today is already
        // selected, setting the same date raises nothing, so the list is refreshed directly.
        if (currentlyShownDate != DateTime.Today)
        {
            EntryCalendar.SelectedDate = DateTime.Today;
        }
        else
        {
            RefreshOutput(DateTime.Today);
        }
    }

    private void ProjectComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        // Show the currently selected project in the Tasks list header.
        // Changing the project never deletes anything - tasks are only
        // removed from the list when "COMPLETE" is checked for them.
        string? selectedProject = ProjectComboBox.SelectedItem as string;
        TasksGroupBox.Header = string.IsNullOrEmpty(selectedProject)
            ? "Tasks for (No Project Selected)"
            : "Tasks for " + selectedProject;

        RefreshAvailableTasks(selectedProject);
    }

    /// <summary>
    /// Adds the clicked task as an entry on the selected date, or today when no date is selected,
    /// unless an entry for it already exists that day.
    /// </summary>
    private void TaskNameButton_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        if (sender is not System.Windows.Controls.Button { DataContext: ProjectTask task })
        {
            return;
        }

        string currentProject = ProjectComboBox.SelectedItem as string ?? string.Empty;
        DateTime targetDate = EntryCalendar.SelectedDate ?? DateTime.Today;

        // Entries linked to a task match by Id. Unlinked entries, typed in the box with no
        // project, match when project and text are equal ignoring case. So an unlinked "Docs"
        // entry in project "Alpha" blocks adding task "docs" of project "alpha" on the same day.
        bool alreadyExists = _entries.Any(existing =>
            existing.Timestamp.Date == targetDate.Date &&
            (existing.TaskId.HasValue
                ? existing.TaskId.Value == task.Id
                : string.Equals(existing.ProjectName, task.ProjectName, StringComparison.OrdinalIgnoreCase) &&
                  string.Equals(existing.Text, task.TaskName, StringComparison.OrdinalIgnoreCase)));

        if (alreadyExists)
        {
            System.Windows.MessageBox.Show(
                $"\"{task.TaskName}\" already exists on {targetDate:ddd, MMM d, yyyy}.",
                "Task Already Added",
                System.Windows.MessageBoxButton.OK,
                System.Windows.MessageBoxImage.Information);
            return;
        }

        // The timestamp is midnight of the chosen day, so among open entries it sorts ahead of
        // typed entries, which carry a time of day.
        var entry = new Entry
        {
            Timestamp = targetDate.Date,
            Text = task.TaskName,
            ProjectName = currentProject,
            Priority = "Normal",
            TaskId = task.Id
        };

        _entries.Add(entry);
        SaveEntries();
        RefreshOutput(targetDate);
    }

    private void TaskDetailsButton_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        if (sender is not System.Windows.Controls.Button { DataContext: ProjectTask task })
        {
            return;
        }

        var window = new TaskDetailsWindow(task, _projectTasks) { Owner = this };
        window.ShowDialog();

        // Refresh both the task list (description/due date might not matter
        // to the list but we still want to reflect changes) and today's
        // output if an entry from this task is there.
        RefreshAvailableTasks(ProjectComboBox.SelectedItem as string);
        LoadEntries();
        if (EntryCalendar.SelectedDate is DateTime selected)
        {
            RefreshOutput(selected);
        }
    }

    /// <summary>
    /// Empty or whitespace-only input is ignored; other text is trimmed before saving.
    /// </summary>
    private void SubmitButton_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        if (string.IsNullOrWhiteSpace(InputTextBox.Text))
        {
            return;
        }

        string text = InputTextBox.Text.Trim();
        string currentProject = ProjectComboBox.SelectedItem as string ?? string.Empty;
        DateTime targetDate = EntryCalendar.SelectedDate ?? DateTime.Today;

        // Store the entry at a time matching the currently-selected calendar
        // date (so historical/future dates line up), while keeping the time
        // component from "now" so entries still sort sensibly within a day.
        DateTime timestamp = targetDate.Date + DateTime.Now.TimeOfDay;

        // Don't blanket-check against _entries here - a custom entry coming
        // from this box is allowed to have the same text as another entry.
        // With a project selected, the text is also saved as a new task of
        // that project, due on the selected date.
        ProjectTask? newTask = null;

        // The task is built before the entry so that the entry can store its Id. With no project,
        // TaskId stays null and completion later matches by project and text.
        if (!string.IsNullOrEmpty(currentProject))
        {
            newTask = new ProjectTask
            {
                ProjectName = currentProject,
                TaskName = text,
                DueDate = targetDate.Date
            };
            _projectTasks.Add(newTask);
            // The tasks file is written before the entry is saved, so the new task is kept even if
            // saving the entry fails.
            ProjectTaskStore.Save(AppPaths.TasksFilePath, _projectTasks);
            RefreshAvailableTasks(currentProject);
        }

        var entry = new Entry
        {
            Timestamp = timestamp,
            Text = text,
            ProjectName = currentProject,
            TaskId = newTask?.Id
        };

        _entries.Add(entry);
        SaveEntries();
        InputTextBox.Clear();
        RefreshOutput(targetDate);
    }

    private void ViewCalendarButton_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        CalendarPopup.IsOpen = !CalendarPopup.IsOpen;
        // The button caption follows the popup's new state.
        ViewCalendarButtonText.Text = CalendarPopup.IsOpen ? "Hide Calendar" : "View Calendar";
    }

    private void EntryCalendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
    {
        // A cleared selection does nothing; the list and headers keep showing the last date.
        if (EntryCalendar.SelectedDate is DateTime selected)
        {
            RefreshOutput(selected);
            // The section headers are updated only here, not in RefreshOutput.
            UpdateSectionHeaders(selected);
        }
    }

    private void UpdateSectionHeaders(DateTime selectedDate)
    {
        // Only the date part is compared, so any time on today's date shows "Today"; other days
        // use a short date in the current culture.
        string dateWord = selectedDate.Date == DateTime.Today
            ? "Today"
            : selectedDate.ToString("MMM d, yyyy");

        SelectTaskHeader.Text = "Select Task for " + dateWord;
        AddNewTaskHeader.Text = "Add New Task for " + dateWord;
    }

    /// <summary>
    /// Builds a new list for the given day on every call, so changes to _entries appear only after
    /// this runs.
    /// </summary>
    private void RefreshOutput(DateTime date)
    {
        SelectedDateLabel.Text = date.ToString("dddd, MMMM d, yyyy");

        List<Entry> forDate = _entries
            .Where(entry => entry.Timestamp.Date == date.Date)
            // Completed entries sink to the bottom of the list but keep a
            // time-based order within each group.
            .OrderBy(entry => entry.IsCompleted)
            .ThenBy(entry => entry.Timestamp)
            .ToList();

        OutputListBox.ItemsSource = forDate;

        bool hasAny = forDate.Count > 0;
        // Exactly one of the list and the "no entries" label is visible.
        OutputListBox.Visibility = hasAny ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        NoEntriesLabel.Visibility = hasAny ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
    }

    /// <summary>
    /// Unchecking only saves; a task removed by an earlier check is not put back.
    /// </summary>
    private void EntryCheckBox_Changed(object sender, System.Windows.RoutedEventArgs e)
    {
        if (sender is System.Windows.Controls.CheckBox { DataContext: Entry entry } && entry.IsCompleted)
        {
            // Checking COMPLETE removes the matching task from the Select
            // Tasks list, so the completed task can never be
            // double-entered, and records it as completed. Matching first
            // by TaskId (tasks list entries), then by project + name
            // (custom entries typed by the user), so tasks of the same
            // name in two different projects don't clash.
            RemoveFromCurrentTasks(entry);
        }

        // Saving runs on both check and uncheck, after any task removal.
        SaveEntries();

        // Refresh so the checkbox visual state and the completed-last
        // ordering reflect the change.
        if (EntryCalendar.SelectedDate is DateTime selected)
        {
            RefreshOutput(selected);
        }
    }

    /// <summary>
    /// Removes at most one task, the first match. With no match, because the task is gone already
    /// or was never linked, it returns before recording a completion, so ticking again adds no
    /// second record.
    /// </summary>
    private void RemoveFromCurrentTasks(Entry entry)
    {
        ProjectTask? taskToRemove = entry.TaskId.HasValue
            ? _projectTasks.FirstOrDefault(task => task.Id == entry.TaskId.Value)
            : _projectTasks.FirstOrDefault(task =>
                string.Equals(task.ProjectName, entry.ProjectName, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(task.TaskName, entry.Text, StringComparison.OrdinalIgnoreCase));

        if (taskToRemove == null)
        {
            return;
        }

        _projectTasks.Remove(taskToRemove);
        ProjectTaskStore.Save(AppPaths.TasksFilePath, _projectTasks);

        // Remember the completion using today's date (the moment COMPLETE
        // was checked) instead of the entry's calendar date.
        var completed = CompletedTaskStore.Load(AppPaths.CompletedTasksFilePath);
        completed.Add(new CompletedTask
        {
            ProjectName = taskToRemove.ProjectName,
            TaskName = taskToRemove.TaskName,
            CompletedDate = DateTime.Today
        });
        CompletedTaskStore.Save(AppPaths.CompletedTasksFilePath, completed);

        RefreshAvailableTasks(ProjectComboBox.SelectedItem as string);
    }

    private void OutputListBox_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        // Double-clicks on a row's checkbox or Time button are left to those controls.
        if (IsWithinCheckBoxOrTimeButton(e.OriginalSource as System.Windows.DependencyObject))
        {
            return;
        }

        if (OutputListBox.SelectedItem is not Entry entry)
        {
            return;
        }

        var window = new StopwatchWindow(entry) { Owner = this };
        // The dialog gets the entry object itself, so entries are saved unconditionally once it
        // closes.
        window.ShowDialog();
        SaveEntries();

        if (EntryCalendar.SelectedDate is DateTime selected)
        {
            RefreshOutput(selected);
        }
    }

    private void EntryTimeButton_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        if (sender is not System.Windows.Controls.Button { DataContext: Entry entry })
        {
            return;
        }

        // The dialog opens with the entry's current hours formatted as hours and minutes.
        var window = new TimeInputWindow(entry.Text, TimeFormat.HoursAndMinutes(entry.Hours))
        {
            Owner = this
        };

        // Cancelling, or closing without a result, leaves the entry unchanged.
        if (window.ShowDialog() != true || window.ResultText is null)
        {
            return;
        }

        double? parsed = TimeFormat.TryParseHoursMinutes(window.ResultText);
        if (parsed is null)
        {
            // Nothing is changed on unparsable input; the message shows the accepted forms.
            System.Windows.MessageBox.Show(
                "Enter a value like \"1h 30m\", \"1:30\", \"90m\", or \"1.5\" (hours).",
                "Invalid Time",
                System.Windows.MessageBoxButton.OK,
                System.Windows.MessageBoxImage.Warning);
            return;
        }

        entry.Hours = parsed.Value;
        SaveEntries();
        if (EntryCalendar.SelectedDate is DateTime selected)
        {
            RefreshOutput(selected);
        }
    }

    /// <summary>
    /// Walks up the visual tree from the clicked element until it finds a CheckBox or Button or
    /// runs out of parents. Any Button counts, so inside a row this catches the Time button.
    /// </summary>
    private static bool IsWithinCheckBoxOrTimeButton(System.Windows.DependencyObject? element)
    {
        while (element != null)
        {
            if (element is System.Windows.Controls.CheckBox || element is System.Windows.Controls.Button)
            {
                return true;
            }
            element = System.Windows.Media.VisualTreeHelper.GetParent(element);
        }
        return false;
    }

    private void OutputListBox_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        // Record where the press happened; the actual DragDrop.DoDragDrop is
        // started from PreviewMouseMove once the mouse has moved far enough.
        _dragStartPoint = e.GetPosition(null);
    }

    private void OutputListBox_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
    {
        if (e.LeftButton != System.Windows.Input.MouseButtonState.Pressed)
        {
            return;
        }

        // Don't start a drag from the checkbox or the Time button.
        if (IsWithinCheckBoxOrTimeButton(e.OriginalSource as System.Windows.DependencyObject))
        {
            return;
        }

        System.Windows.Point currentPosition = e.GetPosition(null);
        // Both axes must stay within their thresholds for the method to return, so moving past
        // either one alone starts the drag.
        System.Windows.Vector diff = _dragStartPoint - currentPosition;

        // Only start a drag once the mouse has moved past the system drag threshold.
        if (Math.Abs(diff.X) <= System.Windows.SystemParameters.MinimumHorizontalDragDistance &&
            Math.Abs(diff.Y) <= System.Windows.SystemParameters.MinimumVerticalDragDistance)
        {
            return;
        }

        if (OutputListBox.SelectedItem is Entry entry)
        {
            // The entry object itself is the drag data, which lets the drop handler remove it from
            // _entries by reference.
            System.Windows.DragDrop.DoDragDrop(OutputListBox, entry, System.Windows.DragDropEffects.Move);
        }
    }

    private void TrashDropTarget_DragEnter(object sender, System.Windows.DragEventArgs e)
    {
        if (e.Data.GetDataPresent(typeof(Entry)))
        {
            e.Effects = System.Windows.DragDropEffects.Move;
            // A pale red background marks the trash as a valid target, only for dragged entries;
            // anything else is refused.
            TrashDropTarget.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0xFF, 0xC8, 0xC8));
        }
        else
        {
            e.Effects = System.Windows.DragDropEffects.None;
        }
        e.Handled = true;
    }

    private void TrashDropTarget_DragLeave(object sender, System.Windows.DragEventArgs e)
    {
        // Puts back the light grey background that DragEnter replaced.
        TrashDropTarget.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0xF2, 0xF2, 0xF2));
    }

    private void TrashDropTarget_Drop(object sender, System.Windows.DragEventArgs e)
    {
        // The highlight is reset at the start of the drop too, whichever way the method then
        // returns.
        TrashDropTarget.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0xF2, 0xF2, 0xF2));

        if (e.Data.GetData(typeof(Entry)) is not Entry entry)
        {
            return;
        }

        var confirm = System.Windows.MessageBox.Show(
            "Delete this task?\n\n\"" + entry.Text + "\"",
            "Delete Task",
            System.Windows.MessageBoxButton.YesNo,
            System.Windows.MessageBoxImage.Warning);
        if (confirm != System.Windows.MessageBoxResult.Yes)
        {
            return;
        }

        // Only the entry is deleted; a linked task stays in the task list.
        _entries.Remove(entry);
        SaveEntries();

        if (EntryCalendar.SelectedDate is DateTime selected)
        {
            RefreshOutput(selected);
        }
    }
}
