using System.Text.Json;

namespace IconTauscher;

/// <summary>
/// The icon assignments made in the app, one entry per Id: a new assignment replaces the old one.
/// </summary>
internal static class PackageCatalog
{
    private static string FilePath => Path.Combine(AppPaths.DataFolder, "catalog.json");

    public static List<PackageCatalogEntry> Load() =>
        File.Exists(FilePath) ? JsonSerializer.Deserialize<List<PackageCatalogEntry>>(File.ReadAllText(FilePath)) ?? [] : [];

    public static void RecordBuilderSystem(LightSystemTarget target, string iconPath) =>
        Record(new PackageCatalogEntry(target.Id, "system", target.EnglishName, target.Id, iconPath));

    public static void RecordShortcut(ShortcutItem item, string iconPath) =>
        Record(new PackageCatalogEntry("shortcut:" + item.Path.ToLowerInvariant(), "shortcut", item.Name, item.Path, iconPath,
                                       item.TargetPath, item.AppUserModelId));

    /// <summary>
    /// A system object reset to the Windows default leaves the catalog.
    /// </summary>
    public static void Remove(string id)
    {
        var entries = Load();
        entries.RemoveAll(e => e.Id.Equals(id, StringComparison.OrdinalIgnoreCase));
        Save(entries);
    }

    private static void Record(PackageCatalogEntry entry)
    {
        var entries = Load();
        entries.RemoveAll(e => e.Id.Equals(entry.Id, StringComparison.OrdinalIgnoreCase));
        entries.Add(entry);
        Save(entries);
    }

    private static void Save(List<PackageCatalogEntry> entries)
    {
        Directory.CreateDirectory(AppPaths.DataFolder);
        File.WriteAllText(FilePath, JsonSerializer.Serialize(entries));
    }
}
