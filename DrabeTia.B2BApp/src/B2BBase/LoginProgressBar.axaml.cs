/*
 * A ProgressBar that loads its own XAML; StyleKeyOverride makes it pick up the stock ProgressBar
 * styles and template.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;

namespace DrabeTia.B2BApp.B2BBase
{
    public class LoginProgressBar : ProgressBar
    {
        protected override Type StyleKeyOverride => typeof(ProgressBar);

        public LoginProgressBar()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
