/*
 * A Button subclass whose size, colours and template come from its XAML.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Markup.Xaml;

namespace DrabeTia.UI.Avalonia.Controls
{
    public partial class LoginButton : Button
    {
        public LoginButton()
        {
            // Loads that XAML; without this call none of its styles apply.
            this.InitializeComponent();
        }
    }
}
