/*
 * Plain login window: it loads its markup, then sets a new login view model as the data context so
 * that its bindings resolve against it.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using DrabeTia.B2BApp.B2BCore;
using ReactiveUI;
using System.Reactive.Linq;
using Avalonia.Input;

namespace DrabeTia.B2BApp.B2BBase
{
    public class LoginWindow : Window
    {
        public LoginWindow()
        {
            this.InitializeComponent();
            this.DataContext = new LoginWindowViewModel();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
