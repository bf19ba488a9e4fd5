/*
 * User control that only loads its paired XAML in the constructor; it adds no code-side properties
 * or logic.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace DrabeTia.UI.Views.Monitors
{
    public class IconAndTextMenuItemWithIcon : UserControl
    {
        public IconAndTextMenuItemWithIcon()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
