using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace IconTauscher;

internal static class WindowTitleBar
{
    private const int DwmwaUseImmersiveDarkMode = 20;

    /// <summary>
    /// Before the window's handle exists the call has no window to act on and changes nothing.
    /// </summary>
    public static void Apply(Window window, bool dark)
    {
        var value = dark ? 1 : 0;
        DwmSetWindowAttribute(new WindowInteropHelper(window).Handle, DwmwaUseImmersiveDarkMode, ref value, sizeof(int));
    }

    public static bool IsDark(Window window)
    {
        return DwmGetWindowAttribute(new WindowInteropHelper(window).Handle, DwmwaUseImmersiveDarkMode, out var value, sizeof(int)) == 0
               && value != 0;
    }

    [DllImport("dwmapi.dll")]
    private static extern int DwmSetWindowAttribute(IntPtr window, int attribute, ref int value, int size);

    [DllImport("dwmapi.dll")]
    private static extern int DwmGetWindowAttribute(IntPtr window, int attribute, out int value, int size);
}
