// Test double of WPF's MessageBox for the tests: the app's stores call it, and WPF has no runtime on Linux.
// It shows nothing and records the last message, so that a test can see a warning was shown.
namespace System.Windows;

public enum MessageBoxButton { OK }

public enum MessageBoxImage { Error, Warning }

public enum MessageBoxResult { OK }

public static class MessageBox
{
    public static string? LastMessage { get; set; }

    public static MessageBoxImage? LastImage { get; set; }

    public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
    {
        LastMessage = messageBoxText;
        LastImage = icon;
        return MessageBoxResult.OK;
    }
}
