using System.Globalization;
using System.Linq;
using System.Windows;

namespace ProjectsTracker;

/// <summary>
/// Read-only list of the tasks due this week or this month, grouped by project. Writes no file.
/// </summary>
public partial class TaskListWindow : Window
{
    public TaskListWindow(bool weekly)
    {
        InitializeComponent();

        DateTime today = DateTime.Today;
        DateTime start;
        DateTime end;
        if (weekly)
        {
            // The seven days from the culture's first day of the week that holds today.
            DayOfWeek firstDay = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            start = today.AddDays(-(((int)today.DayOfWeek - (int)firstDay + 7) % 7));
            end = start.AddDays(7);
            Title = "Weekly Tasks";
            PeriodLabel.Text = $"{start:MMM d} – {end.AddDays(-1):MMM d, yyyy}";
            NoTasksLabel.Text = "No tasks due this week.";
        }
        else
        {
            start = new DateTime(today.Year, today.Month, 1);
            end = start.AddMonths(1);
            Title = "Monthly Tasks";
            PeriodLabel.Text = start.ToString("MMMM yyyy");
            NoTasksLabel.Text = "No tasks due this month.";
        }

        // Tasks without a due date are left out. Groups come in project order, and rows by due
        // date then name, as in All Tasks.
        var groups = ProjectTaskStore.Load(AppPaths.TasksFilePath)
            .Where(task => task.DueDate.HasValue && task.DueDate.Value.Date >= start && task.DueDate.Value.Date < end)
            .OrderBy(task => task.DueDate)
            .ThenBy(task => task.TaskName, StringComparer.OrdinalIgnoreCase)
            .GroupBy(task => task.ProjectName, StringComparer.OrdinalIgnoreCase)
            .OrderBy(group => group.Key, StringComparer.OrdinalIgnoreCase)
            .Select(group => new ProjectTaskGroup
            {
                ProjectName = group.Key,
                Tasks = group.Select(task => new TaskRow { TaskName = task.TaskName, DetailsLabel = task.DetailsLabel }).ToList()
            })
            .ToList();

        bool hasTasks = groups.Count > 0;
        GroupsScrollViewer.Visibility = hasTasks ? Visibility.Visible : Visibility.Collapsed;
        NoTasksLabel.Visibility = hasTasks ? Visibility.Collapsed : Visibility.Visible;
        GroupsItemsControl.ItemsSource = groups;
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }
}
