/*
 * User control that only loads its paired XAML in the constructor, with no code-side logic or
 * state.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace DrabeTia.UI.Views.Monitors
{
    public class TerminalMonitor : UserControl
    {
        public TerminalMonitor()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
