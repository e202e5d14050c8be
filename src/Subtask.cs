/*
 * Holds one checklist item of a task: its text and a done flag.
 */
namespace ProjectsTracker
{
    public class Subtask
    {
        public string Text { get; set; } = string.Empty;
        public bool IsDone { get; set; }
    }
}
