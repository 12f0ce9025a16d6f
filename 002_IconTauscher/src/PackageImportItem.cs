namespace IconTauscher
{
    /// <summary>
    /// Beschreibt ein für einen Importvorgang vorbereitetes Paket-Element.
    /// </summary>
    internal sealed record PackageImportItem(
        PackageEntry Entry,
        string IconPath,
        string ShortcutPath,
        LightSystemTarget? Target);
}
