using System.Runtime.CompilerServices;
using Xunit;

// The tests share MessageBox's record and the data folder, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ProjectsTracker.Tests;

/// <summary>
/// Points LocalApplicationData (XDG_DATA_HOME on Linux) at a temporary folder before AppPaths is
/// first read, so no test writes into the real user's data folder.
/// </summary>
internal static class TestDataFolder
{
    public static readonly string Root = Path.Combine(Path.GetTempPath(), "ProjectsTracker.Tests-" + Guid.NewGuid().ToString("N"));

    [ModuleInitializer]
    internal static void Initialize()
    {
        Directory.CreateDirectory(Root);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Root);
    }

    /// <summary>A path in a new empty folder, for a store's file.</summary>
    public static string NewFilePath(string fileName)
    {
        string folder = Path.Combine(Root, Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return Path.Combine(folder, fileName);
    }
}
