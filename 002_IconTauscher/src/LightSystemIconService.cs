/*
 * Lists a fixed set of desktop shell items, such as This PC and both Recycle Bin states, together
 * with their current icons, and reads, writes or removes per-user icon overrides for them in the
 * registry. Load builds each target from the definition table and gets its icon through
 * CurrentIconLocation. Apply and Reset change the value under the target's current-user subkey and
 * then ask the shell to refresh its icons.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace IconTauscher;

internal static class LightSystemIconService
{
    /// <summary>
    /// Both Recycle Bin entries share one CLSID and differ only by value name, while an empty value
    /// name addresses the key's default value.
    /// </summary>
    private static readonly (string Id, string GermanName, string EnglishName, string Clsid, string ValueName)[] Definitions =
    [
        ("system:thispc", "Arbeitsplatz / Dieser PC", "This PC", "{20D04FE0-3AEA-1069-A2D8-08002B30309D}", ""),
        ("system:recycle-empty", "Papierkorb – leer", "Recycle Bin – empty", "{645FF040-5081-101B-9F08-00AA002F954E}", "empty"),
        ("system:recycle-full", "Papierkorb – voll", "Recycle Bin – full", "{645FF040-5081-101B-9F08-00AA002F954E}", "full"),
        ("system:userfiles", "Eigene Dateien", "User files", "{59031A47-3F72-44A7-89C5-5595FE6B30EE}", ""),
        ("system:network", "Netzwerk", "Network", "{F02C1A0D-BE21-4350-88B0-7367FC96EF3C}", "")
    ];

    public static List<LightSystemTarget> Load(bool english)
    {
        var result = new List<LightSystemTarget>();
        foreach (var definition in Definitions)
        {
            var target = new LightSystemTarget
            {
                Id = definition.Id,
                GermanName = definition.GermanName,
                EnglishName = definition.EnglishName,
                Clsid = definition.Clsid,
                ValueName = definition.ValueName
            };
            target.SetLanguage(english);
            // When no location is found or it yields no icon, the generic shell icon for .ico
            // files is shown instead.
            target.Icon = ShortcutService.LoadIconLocation(CurrentIconLocation(target)) ?? ShortcutService.GetShellIcon(".ico");
            result.Add(target);
        }

        return result;
    }

    public static string? CurrentIconLocation(LightSystemTarget target)
    {
        using (var user = Registry.CurrentUser.OpenSubKey(target.RegistrySubKey))
        {
            // DoNotExpandEnvironmentNames keeps placeholders such as %SystemRoot% as stored
            // instead of expanding them.
            var value = user?.GetValue(target.ValueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames) as string;
            if (!string.IsNullOrWhiteSpace(value)) return value;
        }
        // This falls back to the class-wide DefaultIcon key, trying the named value first and then
        // the default value, so a Recycle Bin state without its own entry still gets an icon. The
        // result is null if neither value exists.
        using var machine = Registry.ClassesRoot.OpenSubKey($"CLSID\\{target.Clsid}\\DefaultIcon");
        return machine?.GetValue(target.ValueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames) as string
            ?? machine?.GetValue(string.Empty, null, RegistryValueOptions.DoNotExpandEnvironmentNames) as string;
    }

    public static bool HasCustomAssignment(LightSystemTarget target)
    {
        using var user = Registry.CurrentUser.OpenSubKey(target.RegistrySubKey);
        var value = user?.GetValue(target.ValueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames) as string;
        // A blank or whitespace-only user value counts as no override, which matches the check in
        // CurrentIconLocation.
        return !string.IsNullOrWhiteSpace(value);
    }

    public static void Apply(LightSystemTarget target, string iconPath)
    {
        using var key = Registry.CurrentUser.CreateSubKey(target.RegistrySubKey, true);
        // ",0" selects icon index 0, so "C:\icons\pc.ico" is stored as "C:\icons\pc.ico,0".
        key.SetValue(target.ValueName, iconPath + ",0", RegistryValueKind.String);
        ShortcutService.RefreshShellIcons(null);
    }

    public static void Reset(LightSystemTarget target)
    {
        using var key = Registry.CurrentUser.OpenSubKey(target.RegistrySubKey, true);
        // Passing false ignores a missing value instead of throwing, and a missing key is skipped
        // by the null check.
        key?.DeleteValue(target.ValueName, false);
        ShortcutService.RefreshShellIcons(null);
    }
}
