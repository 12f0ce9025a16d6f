namespace IconTauscher;

internal static class AppPaths
{
    /// <summary>
    /// The setup writes portable.mode beside the app for a portable install and deletes it for a
    /// standard one.
    /// </summary>
    public static bool IsPortable => File.Exists(Path.Combine(AppContext.BaseDirectory, "portable.mode"));

    /// <summary>
    /// Settings, the catalog and imported icons. ICONCHANGER_TEST_ROOT, set by the self-tests, wins
    /// over both modes.
    /// </summary>
    public static string DataFolder
    {
        get
        {
            var testRoot = Environment.GetEnvironmentVariable("ICONCHANGER_TEST_ROOT");
            if (!string.IsNullOrEmpty(testRoot)) return testRoot;
            return IsPortable
                ? Path.Combine(AppContext.BaseDirectory, "Data")
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "IconChanger2026Light");
        }
    }
}
