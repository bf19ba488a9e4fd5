/*
 * Main window; its constructor only builds the content from markup through InitializeComponent.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace DrabeTia.UI.Views
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
