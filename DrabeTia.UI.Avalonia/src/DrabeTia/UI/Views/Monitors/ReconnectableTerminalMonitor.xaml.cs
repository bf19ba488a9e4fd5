/*
 * User control that only loads its paired XAML in the constructor; it adds no code-side logic or
 * state.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace DrabeTia.UI.Views.Monitors
{
    public class ReconnectableTerminalMonitor : UserControl
    {
        public ReconnectableTerminalMonitor()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
