/*
 * Code-behind that loads the XAML markup into this user control when it is constructed.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Interactivity;

namespace DrabeTia.UI.Avalonia.Charts
{
    public partial class CrossLineMask : UserControl
    {
        public CrossLineMask()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
