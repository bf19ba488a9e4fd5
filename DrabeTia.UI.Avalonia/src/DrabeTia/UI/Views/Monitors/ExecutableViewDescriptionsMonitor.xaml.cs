/*
 * User control that only loads its paired XAML in the constructor; it defines no code-side
 * properties, handlers or state.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace DrabeTia.UI.Views.Monitors
{
    public class ExecutableViewDescriptionsMonitor : UserControl
    {
        public ExecutableViewDescriptionsMonitor()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
