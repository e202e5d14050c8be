/*
 * Keeps the sponsor names the same way the project list is kept. The names are loaded from the
 * sponsors file into a collection the list box shows. Every successful add or delete then writes
 * the full collection back to that file.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ProjectsTracker
{
    public partial class SponsorWindow : Window
    {
        private readonly System.Collections.ObjectModel.ObservableCollection<string> _sponsors;

        public SponsorWindow()
        {
            InitializeComponent();
            _sponsors = new System.Collections.ObjectModel.ObservableCollection<string>(
                StringListStore.Load(AppPaths.SponsorsFilePath));
            SponsorsListBox.ItemsSource = _sponsors;
        }

        private void AddButton_Click(object sender, RoutedEventArgs e) => AddSponsor();
        private void NewSponsorTextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter) AddSponsor();
        }

        private void AddSponsor()
        {
            // Surrounding spaces are dropped, and a name that is blank after trimming is ignored
            // without a message.
            string name = NewSponsorTextBox.Text.Trim();
            if (string.IsNullOrWhiteSpace(name)) return;

            // The comparison ignores case, so "Acme" and "acme" count as the same sponsor and the
            // second is rejected.
            if (_sponsors.Any(s => string.Equals(s, name, StringComparison.OrdinalIgnoreCase)))
            {
                MessageBox.Show("That sponsor already exists.", "Duplicate Sponsor",
                    MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            _sponsors.Add(name);
            // The whole list is rewritten on each add; a write error shows a message but the new
            // name stays visible.
            StringListStore.Save(AppPaths.SponsorsFilePath, _sponsors.ToList());
            NewSponsorTextBox.Clear();
            NewSponsorTextBox.Focus();
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // Only a selected string is removed; clicking with no selection leaves the list and
            // file untouched.
            if (SponsorsListBox.SelectedItem is string selected)
            {
                _sponsors.Remove(selected);
                StringListStore.Save(AppPaths.SponsorsFilePath, _sponsors.ToList());
            }
        }
        private void CloseButton_Click(object sender, RoutedEventArgs e) => Close();
    }
}
