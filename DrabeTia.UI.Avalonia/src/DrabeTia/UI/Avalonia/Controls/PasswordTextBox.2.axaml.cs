/*
 * Defines a user control whose content is built from its paired XAML markup during construction.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using DrabeTia.Glue.Common;

namespace DrabeTia.UI.Avalonia.Controls
{
    public class PasswordTextBox:UserControl
    {
        public PasswordTextBox()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
