using System.IO.Compression;
using System.Security.Cryptography;
using System.Text.Json;

namespace IconTauscher;

/// <summary>
/// Icon packages: a zip holding manifest.json and the icon files its entries name.
/// </summary>
internal static class EditionPackageService
{
    private const int FormatVersion = 1;
    private const string Product = "IconChanger 2026";
    private const string Edition = "Light";
    private const int EditionRank = 1;

    /// <summary>
    /// Only catalog entries whose icon file still exists are written.
    /// </summary>
    public static void Export(string path, string name, string description, bool overwrite)
    {
        if (File.Exists(path))
        {
            if (!overwrite) throw new IOException("The package already exists: " + path);
            File.Delete(path);
        }
        var entries = new List<PackageEntry>();
        using var zip = ZipFile.Open(path, ZipArchiveMode.Create);
        foreach (var item in PackageCatalog.Load().Where(e => File.Exists(e.IconPath)))
        {
            var iconFile = "icons/" + entries.Count + Path.GetExtension(item.IconPath);
            zip.CreateEntryFromFile(item.IconPath, iconFile);
            entries.Add(new PackageEntry(item.Id, item.Kind, item.Name, item.Locator, iconFile, Hash(File.ReadAllBytes(item.IconPath)),
                                         item.TargetPath, item.AppUserModelId));
        }
        var manifest = new PackageManifest(FormatVersion, Product, Edition, EditionRank, name, description, DateTime.UtcNow, entries);
        using var writer = new StreamWriter(zip.CreateEntry("manifest.json").Open());
        writer.Write(JsonSerializer.Serialize(manifest));
    }

    /// <summary>
    /// Refuses another product's package, a newer format and an icon that fails its SHA-256. Each
    /// icon is extracted into the data folder under its hash; entries without a target here are
    /// skipped.
    /// </summary>
    public static (PackageManifest Manifest, List<PackageImportItem> Items) Inspect(string path, IReadOnlyList<LightSystemTarget> targets)
    {
        using var zip = ZipFile.OpenRead(path);
        PackageManifest manifest;
        using (var stream = (zip.GetEntry("manifest.json") ?? throw new InvalidDataException("manifest.json is missing")).Open())
            manifest = JsonSerializer.Deserialize<PackageManifest>(stream) ?? throw new InvalidDataException("manifest.json is empty");
        if (manifest.Product != Product || manifest.FormatVersion > FormatVersion)
            throw new InvalidDataException($"Unsupported package: {manifest.Product}, format {manifest.FormatVersion}");
        var folder = Path.Combine(AppPaths.DataFolder, "Icons");
        Directory.CreateDirectory(folder);
        var items = new List<PackageImportItem>();
        foreach (var entry in manifest.Assignments)
        {
            var buffer = new MemoryStream();
            using (var icon = (zip.GetEntry(entry.IconFile) ?? throw new InvalidDataException("Missing icon: " + entry.IconFile)).Open())
                icon.CopyTo(buffer);
            var bytes = buffer.ToArray();
            var hash = Hash(bytes);
            if (!hash.Equals(entry.Sha256, StringComparison.OrdinalIgnoreCase))
                throw new InvalidDataException("Checksum mismatch: " + entry.IconFile);
            var iconPath = Path.Combine(folder, hash + Path.GetExtension(entry.IconFile));
            File.WriteAllBytes(iconPath, bytes);
            if (entry.Kind == "system" && targets.FirstOrDefault(t => t.Id.Equals(entry.Id, StringComparison.OrdinalIgnoreCase)) is { } target)
                items.Add(new PackageImportItem(entry, iconPath, "", target));
            else if (entry.Kind == "shortcut" && Environment.ExpandEnvironmentVariables(entry.Locator) is var shortcut && File.Exists(shortcut))
                items.Add(new PackageImportItem(entry, iconPath, shortcut, null));
        }
        return (manifest, items);
    }

    private static string Hash(byte[] data) => Convert.ToHexString(SHA256.HashData(data));
}
