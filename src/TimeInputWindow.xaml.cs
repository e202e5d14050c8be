using System.Windows;

namespace ProjectsTracker
{
    /// <summary>
    /// Asks for the time logged on one entry. The text is handed back as typed; the caller parses
    /// it.
    /// </summary>
    public partial class TimeInputWindow : Window
    {
        /// <summary>
        /// Set only by Save.
        /// </summary>
        public string? ResultText { get; private set; }

        public TimeInputWindow(string taskText, string initialTime)
        {
            InitializeComponent();

            TaskLabel.Text = taskText;
            TimeTextBox.Text = initialTime;
            // Selected on open, so typing replaces the current time.
            Loaded += (s, e) =>
            {
                TimeTextBox.Focus();
                TimeTextBox.SelectAll();
            };
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            ResultText = TimeTextBox.Text;
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
