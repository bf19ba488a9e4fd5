/*
 * User control with no behaviour of its own; its content comes from paired XAML loaded in the
 * constructor.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace DrabeTia.UI.Views.Monitors
{
    public class InstanceStateMonitor : UserControl
    {
        public InstanceStateMonitor()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
