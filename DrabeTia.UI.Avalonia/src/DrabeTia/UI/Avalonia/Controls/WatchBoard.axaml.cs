/*
 * Constructs a control whose visual content comes entirely from its matching XAML markup.
 */
using Avalonia.Layout;
using Avalonia.Media.Imaging;
using Privotec.Sdk;
using DrabeTia.Glue;
using ReactiveUI;

namespace DrabeTia.UI.Avalonia.Controls
{
    public partial class WatchBoard : PrivotecControl
    {
        public WatchBoard()
        {
            // Markup-defined children exist only after this load runs.
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
        }
    }
}
