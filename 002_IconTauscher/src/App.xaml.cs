/*
 * Reads the command-line switches at startup. Each switch runs a helper action or a self-test
 * without showing the UI, then ends the process through Shutdown with exit code 0 for success or 1
 * for failure. Any other arguments open the main window. A switch must match exactly, including
 * its argument count, or startup falls through to the normal UI.
 */
using System.Windows;

namespace IconTauscher;

public partial class App : Application
{
    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        // GetConsoleWindow returns IntPtr.Zero when no console is attached, so this test passes
        // only when the app was started without one.
        if (e.Args.Length == 1 && e.Args[0] == "--console-self-test")
        {
            Shutdown(GetConsoleWindow() == IntPtr.Zero ? 0 : 1);
            return;
        }

        if (e.Args.Length == 1 && e.Args[0] == "--titlebar-self-test")
        {
            // A GUID-named temporary folder keeps separate runs apart, and the variable is set
            // before MainWindow is constructed.
            var testRoot = Path.Combine(Path.GetTempPath(), "IconChangerTitleBar-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("ICONCHANGER_TEST_ROOT", testRoot);
            // The window is invisible, off-screen and not activated, yet it is still shown,
            // because the title bar is read from a live window.
            var window = new MainWindow
            {
                Opacity = 0,
                ShowInTaskbar = false,
                ShowActivated = false,
                Left = -10000,
                Top = -10000
            };
            window.Show();
            // Index 2 must give a dark title bar and index 1 a light one, and both checks must
            // pass for exit code 0.
            window.ThemeSelector.SelectedIndex = 2;
            var darkApplied = WindowTitleBar.IsDark(window);
            window.ThemeSelector.SelectedIndex = 1;
            var lightApplied = !WindowTitleBar.IsDark(window);
            window.Close();
            AppSettingsStore.Delete();
            Shutdown(darkApplied && lightApplied ? 0 : 1);
            return;
        }

        if (e.Args.Length == 2 && e.Args[0] == "--portable-settings-write-self-test")
        {
            // Writes the values that the read test checks; of the two folder fields, only
            // LastShortcutFolder is compared there.
            var saved = AppSettingsStore.Save(new AppSettings
            {
                ThemeIndex = 2,
                LanguageIndex = 1,
                IncludeSubfolders = true,
                LastShortcutFolder = e.Args[1],
                LastFolderRoot = e.Args[1]
            });
            Shutdown(AppPaths.IsPortable && saved ? 0 : 1);
            return;
        }

        // Run this after the write test with the same folder; it deletes the store afterwards, so
        // each read needs a fresh write.
        if (e.Args.Length == 2 && e.Args[0] == "--portable-settings-read-self-test")
        {
            var loaded = AppSettingsStore.Load();
            var success = AppPaths.IsPortable &&
                          loaded.ThemeIndex == 2 &&
                          loaded.LanguageIndex == 1 &&
                          loaded.IncludeSubfolders &&
                          loaded.LastShortcutFolder == e.Args[1];
            AppSettingsStore.Delete();
            Shutdown(success ? 0 : 1);
            return;
        }

        if (e.Args.Length == 3 && e.Args[0] == "--set-icon")
        {
            // Any exception maps to exit code 1.
            try { ShortcutService.SetIcon(e.Args[1], e.Args[2]); ShortcutService.RefreshShellIcons(); Shutdown(0); }
            catch { Shutdown(1); }
            return;
        }

        if (e.Args.Length == 3 && e.Args[0] == "--restore-icon-location")
        {
            try
            {
                ShortcutService.SetIconLocation(e.Args[1], e.Args[2]);
                // Unlike --set-icon, the refresh here is given the shortcut path.
                ShortcutService.RefreshShellIcons(e.Args[1]);
                Shutdown(0);
            }
            catch { Shutdown(1); }
            return;
        }

        if (e.Args.Length == 2 && e.Args[0] == "--undo-self-test")
        {
            try
            {
                Directory.CreateDirectory(e.Args[1]);
                var shortcut = Path.Combine(e.Args[1], "undo.url");
                // Expected readings are "before.ico,2" at first, "after.ico,0" after SetIcon, and
                // the saved string again after restoring.
                File.WriteAllLines(shortcut, new[]
                {
                    "[InternetShortcut]",
                    "URL=https://example.invalid",
                    "IconFile=before.ico",
                    "IconIndex=2"
                });
                var before = ShortcutService.GetIconLocation(shortcut);
                ShortcutService.SetIcon(shortcut, "after.ico");
                var after = ShortcutService.GetIconLocation(shortcut);
                ShortcutService.SetIconLocation(shortcut, before);
                var restored = ShortcutService.GetIconLocation(shortcut);
                Shutdown(before == "before.ico,2" && after == "after.ico,0" && restored == before ? 0 : 1);
            }
            catch { Shutdown(1); }
            return;
        }

        if (e.Args.Length == 1 && e.Args[0] == "--ui-smoke-test")
        {
            try
            {
                // Only construction and Close are tested; the window is never shown.
                var window = new MainWindow();
                window.Close();
                Shutdown(0);
            }
            catch { Shutdown(1); }
            return;
        }

        if (e.Args.Length == 2 && e.Args[0] == "--light-system-self-test")
        {
            try
            {
                Environment.SetEnvironmentVariable("ICONCHANGER_TEST_ROOT", e.Args[1]);
                Directory.CreateDirectory(e.Args[1]);
                var targets = LightSystemIconService.Load(false);
                string[] ids = ["system:thispc", "system:recycle-empty",
                                "system:recycle-full", "system:userfiles", "system:network"];
                // Fails unless there are exactly five targets and every listed id appears among
                // them, compared case-insensitively.
                if (targets.Count != 5 || ids.Any(id => targets.All(x => !x.Id.Equals(id, StringComparison.OrdinalIgnoreCase))))
                {
                    Shutdown(1);
                    return;
                }
                var icon = Path.Combine(e.Args[1], "test.ico");
                File.WriteAllBytes(icon, [0, 1, 2, 3]);
                // Success needs a Light manifest with exactly one item mapped back to this first
                // target.
                PackageCatalog.RecordBuilderSystem(targets[0], icon);
                var package = Path.Combine(e.Args[1], "Light-system-test.icpackage.zip");
                EditionPackageService.Export(package, "SelfTest", string.Empty, true);
                var inspect = EditionPackageService.Inspect(package, targets);
                Shutdown(inspect.Manifest.Edition == "Light" && inspect.Items.Count == 1
                         && inspect.Items[0].Target?.Id == targets[0].Id ? 0 : 1);
            }
            catch { Shutdown(1); }
            return;
        }

        // Reached only when no switch matched.
        MainWindow = new MainWindow();
        MainWindow.Show();
    }

    [System.Runtime.InteropServices.DllImport("kernel32.dll")]
    private static extern IntPtr GetConsoleWindow();
}
