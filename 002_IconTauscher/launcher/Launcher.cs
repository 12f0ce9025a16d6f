using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

static class Launcher
{
 const string AppHost = "IconChanger2026Light.App.exe";
 static int Main(string[] args)
 {
  string dir=AppDomain.CurrentDomain.BaseDirectory, runtime=Path.Combine(dir,"Runtime");
  // The self-test passes only when the app host, its implementation DLL and the bundled runtime lie
  // beside the launcher.
  if(args.Length==1&&args[0]=="--launcher-self-test")
   return File.Exists(Path.Combine(dir,AppHost))&&File.Exists(Path.Combine(dir,"IconChanger2026Light.dll"))&&File.Exists(Path.Combine(runtime,"dotnet.exe"))?0:1;
  // The app host finds the bundled runtime through DOTNET_ROOT and gets the same arguments.
  var psi=new ProcessStartInfo(Path.Combine(dir,AppHost),string.Join(" ",args.Select(Quote)));psi.UseShellExecute=false;
  psi.EnvironmentVariables["DOTNET_ROOT"]=runtime;
  Process.Start(psi);return 0;
 }
 // Windows command-line quoting: backslashes before a quote, and those that end the argument, are
 // doubled so that the closing quote stays a quote.
 static string Quote(string a){ return "\""+Regex.Replace(Regex.Replace(a,@"(\\*)""",@"$1$1\"""),@"(\\+)$","$1$1")+"\""; }
}
