/*
 * Window that only loads its paired XAML in the constructor; none of the imported JSON, ReactiveUI
 * or imaging types is used here.
 */
using Newtonsoft.Json;


using ReactiveUI;

using Avalonia;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;


namespace DrabeTia.UI.Views
{
    public class NotificationCardWindow : Window
    {
        public NotificationCardWindow()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
