/*
 * Describes one Windows system object whose icon can be swapped, and exposes bindable display text
 * and an icon that raise change notifications. Its texts stay empty until SetLanguage picks the
 * English or German wording.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media;
namespace IconTauscher;

public sealed class LightSystemTarget : INotifyPropertyChanged
{
    public required string Id { get; init; }
    public required string GermanName { get; init; }
    public required string EnglishName { get; init; }
    public required string Clsid { get; init; }
    /// <summary>
    /// Recomputed on every read, so it always follows Clsid; the path points at that object's
    /// DefaultIcon key.
    /// </summary>
    public string RegistrySubKey => @"Software\Microsoft\Windows\CurrentVersion\Explorer\CLSID\" + Clsid + @"\DefaultIcon";
    public string ValueName { get; init; } = "";
    private string _name = "";
    /// <summary>
    /// Only SetLanguage writes these texts; each setter calls Notify so bound views refresh.
    /// </summary>
    public string Name { get => _name; private set { _name = value; Notify(); } }
    private string _detail = "";
    public string Detail { get => _detail; private set { _detail = value; Notify(); } }
    private string _dropHint = "";
    public string DropHint { get => _dropHint; private set { _dropHint = value; Notify(); } }
    private string _resetLabel = "";
    public string ResetLabel { get => _resetLabel; private set { _resetLabel = value; Notify(); } }
    private ImageSource? _icon;
    /// <summary>
    /// Unlike the texts, the icon can be set from outside.
    /// </summary>
    public ImageSource? Icon { get => _icon; set { _icon = value; Notify(); } }
    public void SetLanguage(bool english)
    {
        Name = english ? EnglishName : GermanName;
        Detail = english ? "Windows system object" : "Windows-Systemobjekt";
        DropHint = english ? "Drop new icon here" : "Neues Icon hier ablegen";
        ResetLabel = english ? "Windows default" : "Windows-Standard";
    }
    public event PropertyChangedEventHandler? PropertyChanged;
    /// <summary>
    /// CallerMemberName fills in the calling setter's name, e.g. "Name".
    /// </summary>
    private void Notify([CallerMemberName] string? property = null) => PropertyChanged?.Invoke(this, new(property));
}
