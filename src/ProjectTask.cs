using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows;

namespace ProjectsTracker
{
    public class ProjectTask
    {
        /// <summary>
        /// A new Guid is assigned on construction. On deserialisation a stored Id replaces it, but
        /// a record without an Id gets a different Guid on each load.
        /// </summary>
        public Guid Id { get; set; } = Guid.NewGuid();
        public string ProjectName { get; set; } = string.Empty;
        public string TaskName { get; set; } = string.Empty;
        public string AssignedOwner { get; set; } = string.Empty;
        /// <summary>
        /// Null means no due date, and DetailsLabel then leaves out the date part.
        /// </summary>
        public DateTime? DueDate { get; set; }
        public string Details { get; set; } = string.Empty;
        public List<Subtask> Subtasks { get; set; } = new List<Subtask>();

        /// <summary>Single-line summary of the due date and owner.</summary>
        [JsonIgnore]
        public string DetailsLabel
        {
            // Computed from other properties, and JsonIgnore keeps it out of the file. The result
            // is empty when there is no due date and the owner is blank. With both set, the two
            // parts are joined by the bullet separator. The month name follows the current
            // culture.
            get
            {
                var parts = new List<string>();
                if (DueDate.HasValue) parts.Add($"Due {DueDate.Value:MMM d, yyyy}");
                if (!string.IsNullOrWhiteSpace(AssignedOwner)) parts.Add($"Owner: {AssignedOwner}");
                return string.Join("   •   ", parts);
            }
        }
    }

    /// <summary>A project header row with its tasks.</summary>
    public class ProjectTaskGroup
    {
        public string ProjectName { get; set; } = string.Empty;
        public List<TaskRow> Tasks { get; set; } = new List<TaskRow>();
    }

    /// <summary>One task line under a project header, taken from a ProjectTask.</summary>
    public class TaskRow
    {
        public string TaskName { get; set; } = string.Empty;
        public string DetailsLabel { get; set; } = string.Empty;
    }

    /// <summary>JSON persistence helpers for the task list.</summary>
    public static class ProjectTaskStore
    {
        // Lists handed out after a failed load. Save leaves the file as it is for these, so a read
        // error never ends in the file being replaced by what such a list holds.
        private static readonly HashSet<List<ProjectTask>> UnreadLists = new HashSet<List<ProjectTask>>(ReferenceEqualityComparer.Instance);

        public static List<ProjectTask> Load(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    string json = File.ReadAllText(filePath);
                    // A file that holds JSON null gives an empty list, never null.
                    return JsonSerializer.Deserialize<List<ProjectTask>>(json) ?? new List<ProjectTask>();
                }
            }
            catch (Exception ex)
            {
                // Read and parse failures are reported and give an empty list that Save will not
                // write, so the unread file is kept.
                MessageBox.Show("Could not load tasks:\n" + ex.Message, "Load Error",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                var unread = new List<ProjectTask>();
                UnreadLists.Add(unread);
                return unread;
            }
            return new List<ProjectTask>();
        }

        public static void Save(string filePath, List<ProjectTask> tasks)
        {
            try
            {
                if (UnreadLists.Contains(tasks))
                {
                    throw new IOException(Path.GetFileName(filePath) + " could not be loaded, so it was left unchanged.");
                }

                string json = JsonSerializer.Serialize(tasks, new JsonSerializerOptions { WriteIndented = true });
                // Failures are shown, not thrown, so the caller's in-memory list stays as it was.
                File.WriteAllText(filePath, json);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Could not save tasks:\n" + ex.Message, "Save Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
