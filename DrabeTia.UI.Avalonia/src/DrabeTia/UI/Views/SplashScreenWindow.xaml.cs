/*
 * Window that only loads its paired XAML in the constructor; it adds no code-side behaviour or
 * state of its own.
 */
using Avalonia;
using Avalonia.Threading;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;


namespace DrabeTia.UI.Views
{
    public class SplashScreenWindow : Window
    {
        public SplashScreenWindow()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
