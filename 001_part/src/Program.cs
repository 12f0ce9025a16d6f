using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

static class Product
{
 public const string Name = "IconChanger 2026 Light";
 public const string Exe = "IconChanger2026Light.exe";
 public const string AppHost = "IconChanger2026Light.App.exe";
 public const string Version = "0.96.9";
 public const string Key = "IconChanger2026Light";
 public const bool HasWallpapers = false;
}

static class Program
{
 /// <summary>
 /// Entry point: the three exact argument patterns select self-test modes that end the process with
 /// exit code 0 or 1, and any other arguments fall through to the interactive language dialog and
 /// setup window.
 /// </summary>
 [STAThread]
 static void Main(string[] args)
 {
  if (args.Length == 1 && args[0] == "--self-test")
   Environment.Exit(ValidatePayload() ? 0 : 1);
  if (args.Length == 2 && args[0] == "--portable-test")
  {
   using (var setupForm = new SetupForm()) Environment.Exit(setupForm.RunPortableExtractionTest(args[1]) ? 0 : 1);
  }
  // Building one language dialog and one setup form per language, then calling CreateControl,
  // forces their handles and child controls to be created without showing them; any exception
  // during that maps to exit code 1.
  if (args.Length == 1 && args[0] == "--language-ui-self-test")
  {
   try
   {
    using (var language = new LanguageForm()) language.CreateControl();
    using (var german = new SetupForm(false)) german.CreateControl();
    using (var english = new SetupForm(true)) english.CreateControl();
    Environment.Exit(0);
   }
   catch { Environment.Exit(1); }
  }
  Application.EnableVisualStyles(); Application.SetCompatibleTextRenderingDefault(false);
  // Cancelling or closing the language dialog returns without ever creating the setup form; only
  // an OK result passes the chosen language on.
  using (var language = new LanguageForm()) { if (language.ShowDialog() != DialogResult.OK) return; Application.Run(new SetupForm(language.EnglishSelected)); }
 }
 /// <summary>
 /// Reports whether the embedded archive holds the launcher, the app host, the bundled dotnet.exe
 /// and the implementation DLL under "App/". Names are compared case-insensitively after turning
 /// backslashes into slashes, and an unreadable archive yields false instead of an exception.
 /// </summary>
 static bool ValidatePayload()
 {
  try { using (var z = new ZipArchive(PayloadResource.Open(), ZipArchiveMode.Read)) {
   var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase); foreach (var e in z.Entries) names.Add(e.FullName.Replace('\\','/'));
   bool app = names.Contains("App/" + Product.Exe);
   bool appHost = names.Contains("App/" + Product.AppHost);
   bool runtime = names.Contains("App/Runtime/dotnet.exe");
   // The implementation DLL shares the launcher's base name, so "X.exe" becomes "X.dll" here.
   bool impl = names.Contains("App/" + Path.ChangeExtension(Product.Exe,".dll"));
   return app && appHost && runtime && impl;
  }} catch { return false; }
 }
}

sealed class SetupForm : Form
{
 readonly bool english;
 /// <summary>
 /// Marks whether the destination box was changed after construction, so switching install mode
 /// does not overwrite a path the user typed.
 /// </summary>
 bool pathWasEdited;
 /// <summary>
 /// Returns the German or the English text according to the language fixed in the constructor.
 /// </summary>
 string T(string de,string en){ return english?en:de; }
 readonly RadioButton standard=new RadioButton(), portable=new RadioButton();
 readonly TextBox destination=new TextBox();
 readonly CheckBox desktop=new CheckBox(), startMenu=new CheckBox(), wallpapers=new CheckBox(), launch=new CheckBox();
 readonly Button install=new Button();
 public SetupForm(bool? useEnglish=null)
 {
  // Without an explicit choice, English is used unless the current UI culture's two-letter code is
  // "de".
  english=useEnglish.HasValue?useEnglish.Value:CultureInfo.CurrentUICulture.TwoLetterISOLanguageName!="de";
  Text=Product.Name+" – "+T("Setup","Setup"); ClientSize=new System.Drawing.Size(620,475);
  MinimumSize=new System.Drawing.Size(636,514); StartPosition=FormStartPosition.CenterScreen;
  Font=new System.Drawing.Font("Segoe UI",9f); BackColor=System.Drawing.Color.FromArgb(17,19,24); ForeColor=System.Drawing.Color.White;
  FormBorderStyle=FormBorderStyle.FixedDialog; MaximizeBox=false;
  var title=LabelAt(Product.Name,24,20,560,36,20,System.Drawing.FontStyle.Bold); title.ForeColor=System.Drawing.Color.FromArgb(236,85,75);
  LabelAt(T("Selbstenthaltende Windows-x64-Installation – keine separate .NET-Laufzeit erforderlich.","Self-contained Windows x64 installation – no separate .NET runtime required."),27,62,560,36,9f,System.Drawing.FontStyle.Regular).ForeColor=System.Drawing.Color.FromArgb(180,186,200);
  standard.Text=T("Standardinstallation (für den aktuellen Benutzer)","Standard installation (current user)");standard.SetBounds(30,112,550,28);standard.Checked=true;
  portable.Text=T("Portable Installation in einen Ordner oder auf einen USB-Stick","Portable installation to a folder or USB drive");portable.SetBounds(30,143,550,28);
  standard.CheckedChanged+=delegate{UpdateMode();}; portable.CheckedChanged+=delegate{UpdateMode();}; Controls.Add(standard); Controls.Add(portable);
  LabelAt(T("Zielordner","Destination folder"),30,184,180,24,9f,System.Drawing.FontStyle.Bold);
  destination.SetBounds(30,210,470,27); destination.Text=StandardPath();
  // The default path is assigned before this handler is attached, so that initial assignment
  // leaves pathWasEdited false.
  destination.TextChanged+=delegate{pathWasEdited=true;}; Controls.Add(destination);
  var browse=new Button();browse.Text=T("Durchsuchen …","Browse …");browse.SetBounds(508,208,84,30);browse.Click+=Browse;Controls.Add(browse);
  desktop.Text=T("Desktop-Verknüpfung erstellen","Create desktop shortcut");desktop.SetBounds(30,262,330,26);desktop.Checked=true;
  startMenu.Text=T("Startmenü-Verknüpfung erstellen","Create Start menu shortcut");startMenu.SetBounds(30,292,330,26);startMenu.Checked=true;
  Controls.Add(desktop); Controls.Add(startMenu);
  // Vertical anchor for the launch checkbox, the portable note and the buttons, which are all
  // placed relative to it.
  int y=337;
  launch.Text=T("IconChanger nach der Installation starten","Launch IconChanger after installation");launch.SetBounds(30,y,400,26);launch.Checked=true;Controls.Add(launch);
  LabelAt(T("Portable Hinweise: Lizenz bleibt maschinengebunden. Entfernen des USB-Sticks macht darauf gespeicherte Icondateien vorübergehend nicht verfügbar.","Portable note: the license remains machine-bound. Removing the USB drive temporarily makes icon files stored on it unavailable."),30,y+34,560,48,8.5f,System.Drawing.FontStyle.Regular).ForeColor=System.Drawing.Color.FromArgb(175,180,192);
  install.Text=T("Installieren","Install");install.SetBounds(390,y+88,98,34);install.BackColor=System.Drawing.Color.FromArgb(190,51,62);install.ForeColor=System.Drawing.Color.White;install.FlatStyle=FlatStyle.Flat;install.Click+=Install;
  var cancel=new Button();cancel.Text=T("Abbrechen","Cancel");cancel.DialogResult=DialogResult.Cancel;cancel.SetBounds(494,y+88,98,34);Controls.Add(cancel);Controls.Add(install);AcceptButton=install;CancelButton=cancel;
 }
 Label LabelAt(string text,int x,int y,int w,int h,float size,System.Drawing.FontStyle style){var l=new Label();l.Text=text;l.AutoSize=false;l.Font=new System.Drawing.Font("Segoe UI",size,style);l.SetBounds(x,y,w,h);Controls.Add(l);return l;}
 string StandardPath(){ return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),"Programs","Northwind Software",Product.Name); }
 string PortablePath(){ return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),Product.Name+" Portable"); }
 /// <summary>
 /// Replaces the path only when it is unedited or still equals either default. For example, a user
 /// who switches to portable while the box holds the standard default gets the portable default.
 /// The flag is reset after the assignment because setting Text fires TextChanged, which sets it to
 /// true again.
 /// </summary>
 void UpdateMode(){ if(!pathWasEdited || string.Equals(destination.Text,StandardPath(),StringComparison.OrdinalIgnoreCase) || string.Equals(destination.Text,PortablePath(),StringComparison.OrdinalIgnoreCase)){ pathWasEdited=false; destination.Text=portable.Checked?PortablePath():StandardPath(); pathWasEdited=false;} }
 void Browse(object sender,EventArgs e)
 {
  // The dialog opens at the current path, or at its parent when the path does not exist yet. In
  // portable mode, picking a bare drive root such as "E:\" appends a "<product> Portable"
  // subfolder, because Install rejects drive roots.
  using(var d=new FolderBrowserDialog()){d.Description=portable.Checked?T("Portablen Zielordner oder USB-Stick auswählen","Choose portable destination or USB drive"):T("Installationsordner auswählen","Choose installation folder");d.SelectedPath=Directory.Exists(destination.Text)?destination.Text:Path.GetDirectoryName(destination.Text);if(d.ShowDialog(this)==DialogResult.OK){string p=d.SelectedPath;if(portable.Checked&&string.Equals(Path.GetPathRoot(p),p,StringComparison.OrdinalIgnoreCase))p=Path.Combine(p,Product.Name+" Portable");destination.Text=p;}}
 }
 void Install(object sender,EventArgs e)
 {
  // Blocks repeated clicks while installing; only the failure path re-enables the button, because
  // success closes the form.
  install.Enabled=false;
  try
  {
   // Environment variables are expanded before normalising, so "%USERPROFILE%\Tools" becomes an
   // absolute path.
   string target=Path.GetFullPath(Environment.ExpandEnvironmentVariables(destination.Text.Trim()));
   // A root such as "D:\" normalises to itself and equals its own path root, so it is rejected
   // here.
   if(string.Equals(Path.GetPathRoot(target),target,StringComparison.OrdinalIgnoreCase)) throw new InvalidOperationException(T("Bitte keinen Laufwerksstamm direkt als Ziel verwenden.","Do not use a drive root directly as the destination."));
   Directory.CreateDirectory(target);ExtractPayload(target);
   // The marker file is written in portable mode and deleted in standard mode, so reinstalling
   // over a folder in the other mode leaves a matching marker.
   string markFile=Path.Combine(target,"portable.mode");if(portable.Checked)File.WriteAllText(markFile,"IconChanger portable mode\r\n");else if(File.Exists(markFile))File.Delete(markFile);
   string exe=Path.Combine(target,Product.Exe);if(!File.Exists(exe))throw new FileNotFoundException(Product.Exe);
   // An unchecked option leaves an empty string, which is stored as-is in install.info.
   string desk=desktop.Checked?Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),Product.Name+".lnk"):"";
   string start=startMenu.Checked?Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu),"Programs","Northwind Software",Product.Name+".lnk"):"";
   if(desktop.Checked)CreateShortcut(desk,exe);
   if(startMenu.Checked)CreateShortcut(start,exe);
   WriteInstallInfo(target,desk,start,"",portable.Checked);
   // Only standard installs get an uninstall registry entry; portable folders leave nothing in the
   // registry.
   if(!portable.Checked)RegisterUninstall(target,exe);
   MessageBox.Show(this,T("Die Installation wurde erfolgreich abgeschlossen.","Installation completed successfully."),Product.Name,MessageBoxButtons.OK,MessageBoxIcon.Information);
   if(launch.Checked){var psi=new ProcessStartInfo(exe);psi.UseShellExecute=true;Process.Start(psi);}
   Close();
  }
  catch(Exception ex){MessageBox.Show(this,T("Die Installation konnte nicht abgeschlossen werden.","Installation could not be completed.")+"\r\n\r\n"+ex.Message,Product.Name,MessageBoxButtons.OK,MessageBoxIcon.Error);install.Enabled=true;}
 }
 /// <summary>
 /// Runs a headless portable extraction into the given folder, then starts the extracted launcher
 /// with "--launcher-self-test" and waits for it. Success requires exit code 0 and the four files
 /// that ValidatePayload checks, now at the folder root because the "App/" prefix is stripped
 /// during extraction. Any exception counts as failure.
 /// </summary>
 internal bool RunPortableExtractionTest(string target)
 {
  try
  {
   target=Path.GetFullPath(target);Directory.CreateDirectory(target);ExtractPayload(target);
   File.WriteAllText(Path.Combine(target,"portable.mode"),"IconChanger portable mode\r\n");
   string exe=Path.Combine(target,Product.Exe);
   var psi=new ProcessStartInfo(exe,"--launcher-self-test");psi.UseShellExecute=false;psi.CreateNoWindow=true;
   using(var process=Process.Start(psi))
   {
    if(process==null)return false;process.WaitForExit();
    return process.ExitCode==0
     && File.Exists(Path.Combine(target,Product.Exe))
     && File.Exists(Path.Combine(target,Product.AppHost))
     && File.Exists(Path.Combine(target,Path.ChangeExtension(Product.Exe,".dll")))
     && File.Exists(Path.Combine(target,"Runtime","dotnet.exe"));
   }
  }catch{return false;}
 }
 ZipArchive OpenPayload(){ return new ZipArchive(PayloadResource.Open(),ZipArchiveMode.Read); }
 void ExtractPayload(string target)
 {
  // Copies only entries under "App/", removing those four characters so that
  // "App/Runtime/dotnet.exe" lands at "<target>\Runtime\dotnet.exe". Entries ending in "/" are
  // directory entries and are skipped.
  using(var z=OpenPayload())foreach(ZipArchiveEntry e in z.Entries){var rel=e.FullName.Replace('\\','/');if(!rel.StartsWith("App/",StringComparison.OrdinalIgnoreCase)||rel.EndsWith("/"))continue;ExtractEntry(e,target,rel.Substring(4));}
 }
 void ExtractWallpapers(string target)
 {
  Directory.CreateDirectory(target);
  // Same scheme as ExtractPayload, with 11 being the length of "Wallpapers/".
  using(var z=OpenPayload())foreach(ZipArchiveEntry e in z.Entries){var rel=e.FullName.Replace('\\','/');if(!rel.StartsWith("Wallpapers/",StringComparison.OrdinalIgnoreCase)||rel.EndsWith("/"))continue;ExtractEntry(e,target,rel.Substring(11));}
 }
 static void ExtractEntry(ZipArchiveEntry entry,string root,string relative)
 {
  // The trailing separator makes the prefix test reject a sibling folder: with root "C:\A", a
  // resolved "C:\AB\x" does not start with "C:\A\".
  string fullRoot=Path.GetFullPath(root)+Path.DirectorySeparatorChar;
  // Resolving ".." segments before the check means an entry like "../x.txt" under root "C:\A"
  // becomes "C:\x.txt" and triggers the exception below.
  string fullTarget=Path.GetFullPath(Path.Combine(root,relative.Replace('/',Path.DirectorySeparatorChar)));
  if(!fullTarget.StartsWith(fullRoot,StringComparison.OrdinalIgnoreCase))throw new InvalidDataException("Unsafe archive path");
  Directory.CreateDirectory(Path.GetDirectoryName(fullTarget));
  // FileMode.Create truncates an existing file, so reinstalling overwrites earlier files in place.
  using(var input=entry.Open()) using(var output=new FileStream(fullTarget,FileMode.Create,FileAccess.Write,FileShare.None)) input.CopyTo(output);
 }
 /// <summary>
 /// Creates a .lnk file through the WScript.Shell COM object, using late binding by ProgID. The
 /// link's parent folder is created first, because the folder for the Start menu link may not exist
 /// yet.
 /// </summary>
 static void CreateShortcut(string link,string exe)
 {
  Directory.CreateDirectory(Path.GetDirectoryName(link));
  var type=Type.GetTypeFromProgID("WScript.Shell");if(type==null)throw new InvalidOperationException("Windows Script Host unavailable");
  var shell=Activator.CreateInstance(type);object sc=type.InvokeMember("CreateShortcut",System.Reflection.BindingFlags.InvokeMethod,null,shell,new object[]{link});Type sct=sc.GetType();
  sct.InvokeMember("TargetPath",System.Reflection.BindingFlags.SetProperty,null,sc,new object[]{exe});
  sct.InvokeMember("WorkingDirectory",System.Reflection.BindingFlags.SetProperty,null,sc,new object[]{Path.GetDirectoryName(exe)});
  // ",0" selects the first icon resource inside the executable.
  sct.InvokeMember("IconLocation",System.Reflection.BindingFlags.SetProperty,null,sc,new object[]{exe+",0"});
  sct.InvokeMember("Save",System.Reflection.BindingFlags.InvokeMethod,null,sc,null);
  // Releases both COM objects explicitly rather than leaving them to the finalizer.
  if(Marshal.IsComObject(sc))Marshal.FinalReleaseComObject(sc);if(Marshal.IsComObject(shell))Marshal.FinalReleaseComObject(shell);
 }
 /// <summary>
 /// Writes plain Key=Value lines into the install folder, one per setting, with empty values where
 /// a shortcut or wallpaper folder was not created.
 /// </summary>
 static void WriteInstallInfo(string target,string desktopLink,string startLink,string wallpaperDir,bool isPortable)
 {
  string info=Path.Combine(target,"install.info");
  File.WriteAllLines(info,new [] {"Product="+Product.Name,"ProductKey="+Product.Key,"Executable="+Product.Exe,"DesktopShortcut="+desktopLink,"StartMenuShortcut="+startLink,"WallpaperDirectory="+wallpaperDir,"Portable="+isPortable.ToString()});
 }
 static void RegisterUninstall(string target,string exe)
 {
  // Without an Uninstall.exe in the install folder, no uninstall entry is written.
  string uninstaller=Path.Combine(target,"Uninstall.exe");if(!File.Exists(uninstaller))return;
  // The entry goes under HKEY_CURRENT_USER, which matches the per-user standard install location.
  using(RegistryKey k=Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\"+Product.Key))
  {
   k.SetValue("DisplayName",Product.Name);k.SetValue("DisplayVersion",Product.Version);k.SetValue("Publisher","Northwind Software");
   // The uninstaller path is quoted so that paths with spaces run correctly. NoModify and NoRepair
   // are stored as DWORD 1.
   k.SetValue("DisplayIcon",exe);k.SetValue("InstallLocation",target);k.SetValue("UninstallString","\""+uninstaller+"\"");k.SetValue("NoModify",1,RegistryValueKind.DWord);k.SetValue("NoRepair",1,RegistryValueKind.DWord);
  }
 }
}
