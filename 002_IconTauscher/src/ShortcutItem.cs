/*
 * Holds one shortcut's fixed details, plus an icon and a hint text that raise PropertyChanged
 * whenever they are set, so WPF bindings can refresh them.
 */
using System.Windows.Media;

namespace IconTauscher
{
    public sealed class ShortcutItem : System.ComponentModel.INotifyPropertyChanged
    {
        public required string Name { get; init; }
        public required string Path { get; init; }
        public bool IsTaskbar { get; init; }
        public string? TargetPath { get; init; }
        public string? AppUserModelId { get; init; }
        /// <summary>
        /// Starting hint text, kept until DropHint is assigned.
        /// </summary>
        private string _dropHint = "Icon hier ablegen";
        private ImageSource? _icon;
        public ImageSource? Icon
        {
            get => _icon;
            set
            {
                _icon = value;
                // Raised after storing, so listeners read the new value; it fires even when the
                // same value is assigned again.
                OnPropertyChanged();
            }
        }
        public string DropHint
        {
            get => _dropHint;
            set
            {
                _dropHint = value;
                OnPropertyChanged();
            }
        }
        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the Icon setter reports
        /// "Icon".
        /// </summary>
        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? name = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }
    }
}
