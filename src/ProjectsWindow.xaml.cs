/*
 * Keeps the list of project names for the window. The list is read once from the projects file
 * into an observable collection bound to the list box. Each add or delete changes that collection
 * first and then rewrites the whole file from it, so the file keeps the on-screen order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;

namespace ProjectsTracker
{
    /// <summary>
    /// Interaction logic for ProjectsWindow.xaml
    /// </summary>
    public partial class ProjectsWindow : Window
    {
        private readonly System.Collections.ObjectModel.ObservableCollection<string> _projects;

        public ProjectsWindow()
        {
            InitializeComponent();
            _projects = new System.Collections.ObjectModel.ObservableCollection<string>(
                StringListStore.Load(AppPaths.ProjectsFilePath));
            ProjectsListBox.ItemsSource = _projects;
        }

        private void AddButton_Click(object sender, RoutedEventArgs e) => AddProject();
        private void NewProjectTextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter) AddProject();
        }

        private void AddProject()
        {
            // The name is trimmed before both the duplicate check and storage, so "  Alpha " is
            // stored as "Alpha".
            string name = NewProjectTextBox.Text.Trim();
            if (string.IsNullOrWhiteSpace(name)) return;

            // Duplicates are matched ignoring case: with "Alpha" stored, entering "ALPHA" is
            // refused and nothing is saved.
            if (_projects.Any(p => string.Equals(p, name, StringComparison.OrdinalIgnoreCase)))
            {
                MessageBox.Show("That project already exists.", "Duplicate Project",
                    MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            _projects.Add(name);
            // ToList gives the store a plain list to serialize; if the save fails, the store
            // reports it and the name still stays in the on-screen list.
            StringListStore.Save(AppPaths.ProjectsFilePath, _projects.ToList());
            NewProjectTextBox.Clear();
            NewProjectTextBox.Focus();
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected, SelectedItem is null, so the pattern fails and the click does
            // nothing.
            if (ProjectsListBox.SelectedItem is string selected)
            {
                _projects.Remove(selected);
                StringListStore.Save(AppPaths.ProjectsFilePath, _projects.ToList());
            }
        }
        private void CloseButton_Click(object sender, RoutedEventArgs e) => Close();
    }
}
