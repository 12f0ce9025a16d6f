namespace IconTauscher;

/// <summary>
/// ThemeIndex: 0 system, 1 light, 2 dark. LanguageIndex: 0 German, 1 English.
/// </summary>
internal sealed class AppSettings
{
    public int ThemeIndex { get; set; }
    public int LanguageIndex { get; set; }
    public bool IncludeSubfolders { get; set; }
    public string? LastShortcutFolder { get; set; }
    public string? LastFolderRoot { get; set; }
}
