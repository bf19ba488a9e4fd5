/*
 * Represents one theme entry: the keyed constructor looks up the brush for the key in
 * Theme.Brushes, stores it with its string form, and makes the item its own DataContext so its
 * XAML binds to Key, OriginalBrush and OriginalColor.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using DrabeTia.Glue;

namespace DrabeTia.UI.Avalonia.Controls
{
    public class UIItem : PrivotecControl
    {
        private string originalColor;
        private IBrush originalBrush;
        private string key;

        /// <summary>
        /// Leaves Key, the brush and the colour unset and assigns no DataContext.
        /// </summary>
        public UIItem()
        {
            this.InitializeComponent();
        }
        public UIItem(string key):this()
        {
            Key = key;
            OriginalBrush = Theme.Brushes[key];
            OriginalColor = OriginalBrush.ToString();
            DataContext = this;
        }

        public string OriginalColor { get => originalColor; set => RaiseAndSetIfChanged(ref originalColor, value); }
        public IBrush OriginalBrush { get => originalBrush; set => RaiseAndSetIfChanged(ref originalBrush, value); }
        public string Key { get => key; set => RaiseAndSetIfChanged(ref key, value); }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
