/*
 * Defines a button that gets its visual definition from XAML markup at construction.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using System.Reactive.Linq;

namespace DrabeTia.UI.Avalonia.Controls
{
    public class LoginButton : Button
    {
        public LoginButton()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
