using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace IconTauscher;

internal static class ShortcutService
{
    /// <summary>
    /// Returns "file,index": for .url files the [InternetShortcut] keys IconFile and IconIndex, for
    /// .lnk files the shortcut's IconLocation.
    /// </summary>
    public static string GetIconLocation(string shortcut)
    {
        if (!IsUrl(shortcut))
            return WithLink(shortcut, (link, type) => (string)type.InvokeMember("IconLocation", BindingFlags.GetProperty, null, link, null)!);
        var lines = File.ReadAllLines(shortcut);
        return UrlValue(lines, "IconFile") + "," + (UrlValue(lines, "IconIndex") ?? "0");
    }

    /// <summary>
    /// .url files: the URL. .lnk files: the shortcut's TargetPath.
    /// </summary>
    public static string GetTargetPath(string shortcut)
    {
        if (IsUrl(shortcut)) return UrlValue(File.ReadAllLines(shortcut), "URL") ?? "";
        return WithLink(shortcut, (link, type) => (string)type.InvokeMember("TargetPath", BindingFlags.GetProperty, null, link, null)!);
    }

    public static void SetIcon(string shortcut, string iconFile) => SetIconLocation(shortcut, iconFile + ",0");

    public static void SetIconLocation(string shortcut, string location)
    {
        if (!IsUrl(shortcut))
        {
            WithLink(shortcut, (link, type) =>
            {
                type.InvokeMember("IconLocation", BindingFlags.SetProperty, null, link, [location]);
                return type.InvokeMember("Save", BindingFlags.InvokeMethod, null, link, null);
            });
            return;
        }
        var (file, index) = Split(location);
        // The old keys go wherever they stood; the new ones follow the section header.
        var lines = File.ReadAllLines(shortcut)
            .Where(l => !l.StartsWith("IconFile=", StringComparison.OrdinalIgnoreCase) && !l.StartsWith("IconIndex=", StringComparison.OrdinalIgnoreCase))
            .ToList();
        var section = lines.FindIndex(l => l.Trim().Equals("[InternetShortcut]", StringComparison.OrdinalIgnoreCase));
        if (section < 0) lines.Insert(section = 0, "[InternetShortcut]");
        lines.InsertRange(section + 1, ["IconFile=" + file, "IconIndex=" + index]);
        File.WriteAllLines(shortcut, lines);
    }

    /// <summary>
    /// Tells the shell that the item changed when a path is given, then that icons in general did.
    /// </summary>
    public static void RefreshShellIcons(string? path = null)
    {
        if (path != null) SHChangeNotify(ShcneUpdateItem, ShcnfPathW, path, IntPtr.Zero);
        SHChangeNotify(ShcneAssocChanged, ShcnfIdList, null, IntPtr.Zero);
    }

    /// <summary>
    /// Registry values keep %SystemRoot% and the like, so variables are expanded first. A negative
    /// index is a resource id, which ExtractIconEx takes as it is. Returns null when nothing loads.
    /// </summary>
    public static ImageSource? LoadIconLocation(string? location)
    {
        if (string.IsNullOrWhiteSpace(location)) return null;
        var (file, index) = Split(Environment.ExpandEnvironmentVariables(location));
        var icons = new IntPtr[1];
        if (ExtractIconEx(file.Trim().Trim('"'), index, icons, null, 1) == 0 || icons[0] == IntPtr.Zero) return null;
        return ToImageSource(icons[0]);
    }

    public static ImageSource? GetShellIcon(string extension)
    {
        var info = new ShFileInfo();
        if (SHGetFileInfo(extension, FileAttributeNormal, ref info, (uint)Marshal.SizeOf<ShFileInfo>(), ShgfiIcon | ShgfiUseFileAttributes) == IntPtr.Zero
            || info.Icon == IntPtr.Zero) return null;
        return ToImageSource(info.Icon);
    }

    private static bool IsUrl(string shortcut) => shortcut.EndsWith(".url", StringComparison.OrdinalIgnoreCase);

    private static string? UrlValue(string[] lines, string key) =>
        lines.FirstOrDefault(l => l.StartsWith(key + "=", StringComparison.OrdinalIgnoreCase))?[(key.Length + 1)..];

    /// <summary>
    /// Splits at the last comma; a missing or unreadable index is 0.
    /// </summary>
    private static (string File, int Index) Split(string location)
    {
        var comma = location.LastIndexOf(',');
        if (comma < 0) return (location, 0);
        return (location[..comma], int.TryParse(location[(comma + 1)..].Trim(), out var index) ? index : 0);
    }

    /// <summary>
    /// WScript.Shell is bound late through COM, as the setup does, so no interop assembly is needed.
    /// </summary>
    private static T WithLink<T>(string shortcut, Func<object, Type, T> action)
    {
        var type = Type.GetTypeFromProgID("WScript.Shell") ?? throw new InvalidOperationException("Windows Script Host unavailable");
        var shell = Activator.CreateInstance(type)!;
        var link = type.InvokeMember("CreateShortcut", BindingFlags.InvokeMethod, null, shell, [shortcut])!;
        try { return action(link, link.GetType()); }
        finally { Marshal.FinalReleaseComObject(link); Marshal.FinalReleaseComObject(shell); }
    }

    /// <summary>
    /// The bitmap is a copy, so the icon handle is freed here.
    /// </summary>
    private static ImageSource ToImageSource(IntPtr icon)
    {
        try
        {
            var source = Imaging.CreateBitmapSourceFromHIcon(icon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            source.Freeze();
            return source;
        }
        finally { DestroyIcon(icon); }
    }

    private const int ShcneUpdateItem = 0x00002000;
    private const int ShcneAssocChanged = 0x08000000;
    private const uint ShcnfIdList = 0x0000;
    private const uint ShcnfPathW = 0x0005;
    private const uint FileAttributeNormal = 0x80;
    private const uint ShgfiIcon = 0x100;
    private const uint ShgfiUseFileAttributes = 0x10;

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct ShFileInfo
    {
        public IntPtr Icon;
        public int IconIndex;
        public uint Attributes;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)] public string DisplayName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)] public string TypeName;
    }

    [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
    private static extern void SHChangeNotify(int eventId, uint flags, string? item1, IntPtr item2);

    [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
    private static extern uint ExtractIconEx(string file, int index, IntPtr[]? large, IntPtr[]? small, uint count);

    [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
    private static extern IntPtr SHGetFileInfo(string path, uint attributes, ref ShFileInfo info, uint size, uint flags);

    [DllImport("user32.dll")]
    private static extern bool DestroyIcon(IntPtr icon);
}
