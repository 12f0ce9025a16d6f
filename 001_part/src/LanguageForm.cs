using System.Globalization;
using System.Windows.Forms;

sealed class LanguageForm : Form
{
 readonly bool english;
 string T(string de,string en){ return english?en:de; }
 readonly RadioButton german=new RadioButton(), englishOption=new RadioButton();
 public bool EnglishSelected { get { return englishOption.Checked; } }
 public LanguageForm()
 {
  // Preselected as SetupForm's null case: German only when the UI culture is German.
  english=CultureInfo.CurrentUICulture.TwoLetterISOLanguageName!="de";
  Text=Product.Name+" – "+T("Sprache","Language"); ClientSize=new System.Drawing.Size(360,190); StartPosition=FormStartPosition.CenterScreen;
  Font=new System.Drawing.Font("Segoe UI",9f); BackColor=System.Drawing.Color.FromArgb(17,19,24); ForeColor=System.Drawing.Color.White;
  FormBorderStyle=FormBorderStyle.FixedDialog; MaximizeBox=false; MinimizeBox=false;
  var label=new Label();label.Text=T("Sprache der Installation wählen:","Choose the setup language:");label.SetBounds(24,20,312,24);Controls.Add(label);
  german.Text="Deutsch";german.SetBounds(30,52,300,26);german.Checked=!english;Controls.Add(german);
  englishOption.Text="English";englishOption.SetBounds(30,80,300,26);englishOption.Checked=english;Controls.Add(englishOption);
  var ok=new Button();ok.Text="OK";ok.DialogResult=DialogResult.OK;ok.SetBounds(140,136,96,32);ok.BackColor=System.Drawing.Color.FromArgb(190,51,62);ok.FlatStyle=FlatStyle.Flat;
  var cancel=new Button();cancel.Text=T("Abbrechen","Cancel");cancel.DialogResult=DialogResult.Cancel;cancel.SetBounds(242,136,96,32);
  Controls.Add(ok);Controls.Add(cancel);AcceptButton=ok;CancelButton=cancel;
 }
}
