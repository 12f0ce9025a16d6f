/*
 * Records describing icon packages: a manifest with format, product and edition data plus its icon
 * assignments, the entries inside it, and catalog entries that point at local icon paths.
 */
namespace IconTauscher;

/// <summary>
/// Record equality compares Assignments by list reference, not by its contents.
/// </summary>
internal sealed record PackageManifest(int FormatVersion, string Product, string Edition, int EditionRank,
                                      string Name, string Description, DateTime CreatedUtc,
                                      List<PackageEntry> Assignments);

internal sealed record PackageEntry(string Id, string Kind, string Name, string Locator, string IconFile,
                                    string Sha256, string? TargetPath = null, string? AppUserModelId = null);

internal sealed record PackageCatalogEntry(string Id, string Kind, string Name, string Locator,
                                           string IconPath, string? TargetPath = null,
                                           string? AppUserModelId = null);
