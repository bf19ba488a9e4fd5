/*
 * User control that only loads its paired XAML in the constructor, with no code-side logic.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace DrabeTia.UI.Views.Monitors
{
    public class GpuMonitor : UserControl
    {
        public GpuMonitor()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
