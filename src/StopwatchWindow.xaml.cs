/*
 * Times work on one entry. A Stopwatch starts in the constructor, and a one-second DispatcherTimer
 * copies its elapsed time to both the normal and mini labels. Stopping or closing adds the elapsed
 * hours to the entry once. A minimize request is turned into a small always-visible panel that is
 * detached from its owner, and the maximize button restores the size and reattaches it.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace ProjectsTracker
{
    public partial class StopwatchWindow : Window
    {
        private readonly Stopwatch _stopwatch = new Stopwatch();
        private readonly DispatcherTimer _timer;
        private readonly Entry _entry;
        /// <summary>
        /// Set by StopAndAccumulate, so that the Stop button followed by the Close it calls, which
        /// runs OnClosing, adds the time only once.
        /// </summary>
        private bool _elapsedTimeSaved;

        private const double MiniWidth = 300.0;
        private const double MiniHeight = 110.0;
        private double _originalWidth;
        private double _originalHeight;
        private Thickness _originalRootMargin;
        private bool _isMinimizedView = false;
        /// <summary>
        /// Set while the handler itself changes WindowState, so the state change it causes is
        /// ignored instead of being handled again.
        /// </summary>
        private bool _suppressStateChanged = false;

        // Window long constants
        private const int GWL_HWNDPARENT = -8;

        [DllImport("user32.dll", EntryPoint = "SetWindowLong", CharSet = CharSet.Auto)]
        private static extern int SetWindowLong32(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr", CharSet = CharSet.Auto)]
        private static extern IntPtr SetWindowLongPtr64(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        public StopwatchWindow(Entry entry)
        {
            InitializeComponent();
            _entry = entry;
            TaskLabel.Text = "Timing: " + entry.Text;
            MiniTaskLabel.Text = "Timing: " + entry.Text;

            // The designed size and margin are captured here so MaximizeButton_Click can put them
            // back after the mini view.
            _originalWidth = Width;
            _originalHeight = Height;
            _originalRootMargin = RootGrid.Margin;

            _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            _timer.Tick += (s, e) =>
            {
                var elapsed = _stopwatch.Elapsed;
                // Hours are not wrapped at 24: 26 h 5 min 3 s shows as "26h 05m 03s". The labels
                // first change one second after start.
                string timeStr = $"{(int)elapsed.TotalHours}h {elapsed.Minutes:D2}m {elapsed.Seconds:D2}s";
                ElapsedLabel.Text = timeStr;
                MiniElapsedLabel.Text = timeStr;
            };
            _stopwatch.Start();
            _timer.Start();
        }

        private void StopButton_Click(object sender, RoutedEventArgs e)
        {
            StopAndAccumulate();
            Close();
        }

        private void RootGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void StopwatchWindow_StateChanged(object sender, EventArgs e)
        {
            if (_suppressStateChanged) return;

            // A minimize in normal view is undone and replaced by the mini view, so the timer
            // stays on screen; once in mini view, further minimizes are left alone.
            if (WindowState == WindowState.Minimized && !_isMinimizedView)
            {
                _suppressStateChanged = true;
                WindowState = WindowState.Normal;
                _suppressStateChanged = false;

                ShrinkToMiniView();
            }
        }

        private void ShrinkToMiniView()
        {
            if (Owner != null)
            {
                // Clearing the owner handle first stops this window from being hidden along with
                // the owner it is about to minimize.
                SetOwnerHandle(new WindowInteropHelper(this).Handle, IntPtr.Zero);
                Owner.WindowState = WindowState.Minimized;
            }

            Width = MiniWidth;
            Height = MiniHeight;
            RootGrid.Margin = new Thickness(8);

            NormalViewPanel.Visibility = Visibility.Collapsed;
            MiniViewPanel.Visibility = Visibility.Visible;

            _isMinimizedView = true;
        }

        private void MaximizeButton_Click(object sender, RoutedEventArgs e)
        {
            if (!_isMinimizedView) return;

            Width = _originalWidth;
            Height = _originalHeight;
            RootGrid.Margin = _originalRootMargin;

            NormalViewPanel.Visibility = Visibility.Visible;
            MiniViewPanel.Visibility = Visibility.Collapsed;

            if (Owner != null)
            {
                Owner.WindowState = WindowState.Normal;
                IntPtr childHandle = new WindowInteropHelper(this).Handle;
                IntPtr ownerHandle = new WindowInteropHelper(Owner).Handle;
                // The owner link is set again only after the owner is back to Normal, so this
                // window is again kept above its owner.
                SetOwnerHandle(childHandle, ownerHandle);
            }

            _isMinimizedView = false;
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            StopAndAccumulate();
            base.OnClosing(e);
        }

        private void StopAndAccumulate()
        {
            if (_elapsedTimeSaved) return;

            _stopwatch.Stop();
            _timer.Stop();
            // The time is added rather than assigned, so sessions on one entry sum: 1.5 h stored
            // plus 45 min timed gives 2.25 h.
            _entry.Hours += _stopwatch.Elapsed.TotalHours;
            _elapsedTimeSaved = true;
        }

        private static void SetOwnerHandle(IntPtr childHandle, IntPtr ownerHandle)
        {
            // IntPtr.Size is 8 in a 64-bit process, where SetWindowLongPtr takes the full handle;
            // 32-bit user32 does not export SetWindowLongPtr, so SetWindowLong with the handle as
            // an int is used there.
            if (IntPtr.Size == 8)
            {
                SetWindowLongPtr64(childHandle, GWL_HWNDPARENT, ownerHandle);
            }
            else
            {
                SetWindowLong32(childHandle, GWL_HWNDPARENT, ownerHandle.ToInt32());
            }
        }
    }
}
