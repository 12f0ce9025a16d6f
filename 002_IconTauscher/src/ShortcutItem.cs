using System.IO.Compression;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Microsoft.Win32;
using WpfMouseButton = System.Windows.Input.MouseButton;
using DrawingPoint = System.Drawing.Point;
using DrawingSize = System.Drawing.Size;
using WpfPoint = System.Windows.Point;
using WpfDataFormats = System.Windows.DataFormats;
using WpfDragDrop = System.Windows.DragDrop;
using WpfDragDropEffects = System.Windows.DragDropEffects;
using WpfDragEventArgs = System.Windows.DragEventArgs;
using WpfMouseEventArgs = System.Windows.Input.MouseEventArgs;
using WpfFontFamily = System.Windows.Media.FontFamily;
using WpfColor = System.Windows.Media.Color;
using WpfBrush = System.Windows.Media.Brush;
using WpfBrushes = System.Windows.Media.Brushes;
using WpfSolidColorBrush = System.Windows.Media.SolidColorBrush;
using WpfImageSource = System.Windows.Media.ImageSource;
using Forms = System.Windows.Forms;

namespace IconTauscher
{
    /// <summary>
    /// Only Icon and DropHint can change after construction, so only they raise PropertyChanged;
    /// the init-only properties stay fixed once the item is built.
    /// </summary>
    public sealed class ShortcutItem : System.ComponentModel.INotifyPropertyChanged
    {
        public required string Name { get; init; }
        public required string Path { get; init; }
        public bool IsTaskbar { get; init; }
        public string TargetPath { get; init; }
        public string AppUserModelId { get; init; }
        /// <summary>
        /// This default hint is shown until DropHint is set.
        /// </summary>
        private string _dropHint = "Icon hier ablegen";
        private WpfImageSource? _icon;
        public WpfImageSource? Icon
        {
            get => _icon;
            // Raises PropertyChanged on every set, even when the new value equals the old one.
            set
            {
                _icon = value;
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
        /// CallerMemberName fills in the calling property's name so the bound user interface
        /// refreshes that property; the null check skips raising the event when nothing is
        /// subscribed.
        /// </summary>
        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? name = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }
    }
}
