/*
 * Defines a radio button whose constructor loads its visual definition from the associated XAML
 * markup.
 */
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media;

namespace DrabeTia.UI.Avalonia.Controls
{
    public class LoginRadioButton : RadioButton
    {
        public LoginRadioButton()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
