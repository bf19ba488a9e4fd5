/*
 * Window that only loads its paired XAML in the constructor; it adds no code-side behaviour or
 * state.
 */
using Avalonia;
using Avalonia.Threading;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;


namespace DrabeTia.UI.Views
{
    public class NoticeWindow : Window
    {
        public NoticeWindow()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
