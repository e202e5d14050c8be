/*
 * Reads and writes an ordered list of strings as a JSON array. Each call reads or replaces the
 * whole file. Read and write errors are shown in a message box instead of being thrown to the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Windows;

namespace ProjectsTracker
{
    /// <summary>
    /// Persists a simple ordered list of strings (Projects / Sponsors) as JSON.
    /// </summary>
    public static class StringListStore
    {
        public static List<string> Load(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    string json = File.ReadAllText(filePath);
                    // A file holding only the JSON literal null deserializes to null and becomes
                    // an empty list.
                    return JsonSerializer.Deserialize<List<string>>(json) ?? new List<string>();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Could not load data from " + Path.GetFileName(filePath) + ":\n" + ex.Message,
                    "Load Error", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            // A missing file and a failed read or parse both end here with a new empty list.
            return new List<string>();
        }

        public static void Save(string filePath, List<string> items)
        {
            try
            {
                string json = JsonSerializer.Serialize(items, new JsonSerializerOptions { WriteIndented = true });
                // WriteAllText creates the file or overwrites all of it.
                File.WriteAllText(filePath, json);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Could not save data to " + Path.GetFileName(filePath) + ":\n" + ex.Message,
                    "Save Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
