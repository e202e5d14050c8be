/*
 * Shows the license text embedded in the executable and reports the user's choice through
 * DialogResult, which makes ShowDialog return true for accept and false for decline.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace ProjectsTracker;

public partial class EulaWindow : Window
{
    public EulaWindow()
    {
        InitializeComponent();
        EulaTextBox.Text = LoadEulaText();
    }

    // The agreement travels as a text file inside the executable and is read
    // back here.
    private static string LoadEulaText()
    {
        var assembly = Assembly.GetExecutingAssembly();
        // Manifest resource names carry a namespace and folder prefix, so the first name ending in
        // EULA.txt (ignoring case) is used.
        string? resourceName = assembly.GetManifestResourceNames()
            .FirstOrDefault(n => n.EndsWith("EULA.txt", StringComparison.OrdinalIgnoreCase));

        if (resourceName == null)
            return "The license agreement could not be loaded.";

        using Stream? stream = assembly.GetManifestResourceStream(resourceName);
        if (stream == null)
            return "The license agreement could not be loaded.";

        using var reader = new StreamReader(stream);
        return reader.ReadToEnd();
    }

    private void AcceptButton_Click(object sender, RoutedEventArgs e)
    {
        // Setting DialogResult also closes the dialog.
        DialogResult = true;
    }

    private void DeclineButton_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
    }
}
