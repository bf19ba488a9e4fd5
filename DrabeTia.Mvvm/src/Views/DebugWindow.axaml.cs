/*
 * Code-behind for a debug window that loads its XAML and binds to the shared main view model.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using DrabeTia.Mvvm.Controller;
using DrabeTia.Mvvm.ViewModels;

namespace DrabeTia.Mvvm.Views
{
    public partial class DebugWindow : Window
    {
        public DebugWindow()
        {
            InitializeComponent();
            this.DataContext = MainController.Instance.MainViewModel;
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
