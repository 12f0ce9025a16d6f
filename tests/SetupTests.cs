using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class SetupTests
{
 static readonly string[] AppFiles={"IconChanger2026Light.exe","IconChanger2026Light.App.exe","IconChanger2026Light.dll",Path.Combine("Runtime","dotnet.exe")};
 static string SetupExe { get { return typeof(SetupForm).Assembly.Location; } }
 static string NewFolder(){ return Path.Combine(Path.GetTempPath(),"IconChangerSetupTest-"+Guid.NewGuid().ToString("N")); }
 static int Run(string exe,string args){ var psi=new ProcessStartInfo(exe,args);psi.UseShellExecute=false; using(var p=Process.Start(psi)){p.WaitForExit();return p.ExitCode;} }

 // As a user would: the form shown, shortcuts and launch unticked, the destination typed, Install
 // clicked; a timer on the same thread closes the message box that ends the install.
 static void InstallFromForm(bool portable,string destination)
 {
  using(var form=new SetupForm(true)) using(var timer=new Timer())
  {
   form.Show();
   if(portable)form.Controls.OfType<RadioButton>().Last().Checked=true;
   foreach(var box in form.Controls.OfType<CheckBox>())box.Checked=false;
   form.Controls.OfType<TextBox>().Single().Text=destination;
   timer.Interval=200;timer.Tick+=delegate{foreach(var other in Application.OpenForms.Cast<Form>().Where(f=>f!=form).ToList())other.Close();};timer.Start();
   form.Controls.OfType<Button>().Single(b=>b.Text=="Install").PerformClick();
  }
 }

 [Theory, InlineData(false), InlineData(true)]
 public void InstallExtractsThePayloadWithoutItsPrefix(bool portable)
 {
  string dir=NewFolder();
  InstallFromForm(portable,dir);
  foreach(var file in AppFiles)Assert.True(File.Exists(Path.Combine(dir,file)),file);
  Assert.False(Directory.Exists(Path.Combine(dir,"App")));
  Assert.Contains("Portable="+portable,File.ReadAllLines(Path.Combine(dir,"install.info")));
  Assert.Equal(portable,File.Exists(Path.Combine(dir,"portable.mode")));
 }

 [Fact]
 public void InstallRefusesADriveRoot()
 {
  string root=Path.GetPathRoot(Path.GetTempPath());
  InstallFromForm(false,root);
  Assert.False(File.Exists(Path.Combine(root,"install.info")));
  Assert.False(File.Exists(Path.Combine(root,"IconChanger2026Light.App.exe")));
 }

 [Fact]
 public void SelfTestFindsTheEmbeddedPayload(){ Assert.Equal(0,Run(SetupExe,"--self-test")); }

 [Fact]
 public void LanguageUiSelfTestBuildsBothLanguages(){ Assert.Equal(0,Run(SetupExe,"--language-ui-self-test")); }

 [Fact]
 public void PortableTestExtractsAndTheLauncherChecksItsFolder()
 {
  string dir=NewFolder();
  Assert.Equal(0,Run(SetupExe,"--portable-test \""+dir+"\""));
  foreach(var file in AppFiles)Assert.True(File.Exists(Path.Combine(dir,file)),file);
  File.Delete(Path.Combine(dir,"Runtime","dotnet.exe"));
  Assert.Equal(1,Run(Path.Combine(dir,"IconChanger2026Light.exe"),"--launcher-self-test"));
 }
}
