/*
 * Code-behind for the watch list control: its constructor builds the control's whole visual tree
 * by loading the matching markup file.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Privotec;
using DrabeTia.UI.Avalonia;
using DrabeTia.UI.Avalonia.Controls;
namespace DrabeTia.UI.Avalonia.Controls
{
    public partial class WatchListBox : PrivotecControl
    {
        public WatchListBox()
        {
            // Without this load the control stays empty, since the list and all its bindings are
            // declared only in the markup.
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
