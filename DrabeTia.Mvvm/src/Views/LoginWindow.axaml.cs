/*
 * Code-behind for the login window: loads its XAML, binds to the shared login view model and lets
 * the user drag the window.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using DrabeTia.Mvvm.Controller;


namespace DrabeTia.Mvvm.Views
{
    /// <summary>
    /// 登录界面
    /// </summary>
    public partial class LoginWindow : Window
    {
        public LoginWindow()
        {
            InitializeComponent();
            this.DataContext = MainController.Instance.MainViewModel.LoginViewModel;
        }

        private void LoginWindow_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            // Hands the press to the platform, so the window follows the pointer until the button
            // is released.
            BeginMoveDrag(e);
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
