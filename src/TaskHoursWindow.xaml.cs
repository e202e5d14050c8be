/*
 * Lets the user edit the recorded hours of each task entry for one project and day. Each entry is
 * wrapped in an item whose editable text starts as its formatted hours. On save, every text is
 * parsed first, and the entries are updated only if all of them parse; the dialog then closes with
 * a true result. Cancel closes with false and changes no entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using MessageBox = System.Windows.MessageBox;
using Button = System.Windows.Controls.Button;

namespace ProjectsTracker
{
    public class TaskHourItem
    {
        /// <summary>
        /// Refers to the caller's entry itself, so saving writes the new hours straight back into
        /// it.
        /// </summary>
        public Entry SourceEntry { get; set; } = null!;
        public string TaskText => SourceEntry.Text;
        /// <summary>
        /// Edited as free text and turned into hours only on save.
        /// </summary>
        public string TimeText { get; set; } = string.Empty;
    }

    public partial class TaskHoursWindow : Window
    {
        private readonly ObservableCollection<TaskHourItem> _items;

        public TaskHoursWindow(string projectName, DateTime date, List<Entry> tasks)
        {
            InitializeComponent();

            HeaderLabel.Text = $"{projectName} — {date:MMM d, yyyy}";
            _items = new ObservableCollection<TaskHourItem>(
                tasks.ConvertAll(entry => new TaskHourItem
                {
                    SourceEntry = entry,
                    TimeText = TimeFormat.HoursAndMinutes(entry.Hours),
                }));
            TasksItemsControl.ItemsSource = _items;
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Parsing every item before writing any means one invalid time leaves all entries
            // unchanged.
            var parsed = new List<(TaskHourItem Item, double Hours)>();
            foreach (var item in _items)
            {
                var hours = TimeFormat.TryParseHoursMinutes(item.TimeText);
                if (hours is null)
                {
                    MessageBox.Show(
                        $"\"{item.TaskText}\" has an invalid time: \"{item.TimeText}\".\n" +
                        "Use a format like \"1h 30m\", \"1:30\", \"90m\", or \"1.5\" (hours).",
                        "Invalid Time", MessageBoxButton.OK, MessageBoxImage.Warning);
                    // Returns without closing, so the user can correct the text and save again.
                    return;
                }
                parsed.Add((item, hours.Value));
            }

            foreach (var (item, hours) in parsed)
            {
                item.SourceEntry.Hours = hours;
            }
            DialogResult = true;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
