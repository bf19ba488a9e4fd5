/*
 * Shows a login message window with updatable text that can be dragged by pressing on it. Its
 * close icon and OK button both run OnHideHandle and then dismiss the window. The flag given at
 * construction decides how: when it is set, the window hides; otherwise the process is killed if
 * this is the desktop main window, and the window is closed if not.
 */
using System;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media.Imaging;
using Avalonia.Markup.Xaml;
using System.IO;
using System.Diagnostics;
using DrabeTia.UI.Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia;

namespace DrabeTia.B2BApp.B2BBase;

public partial class LoginMessageWindow : Avalonia.Controls.Window
{
    readonly TextBlock _messageTextBlock;
    /// <summary>
    /// When true, dismissing only hides the window, so it can be shown again.
    /// </summary>
    readonly bool _lazyClose;

    /// <summary>
    /// éèç»å½ä¿¡æ¯çªå£ä¹åæ§è¡çäºä»¶
    /// </summary>
    public event Action OnHideHandle;

    public LoginMessageWindow(bool isLazyClose) : this()
    {
        _lazyClose = isLazyClose;
        Icon = App.WindowIcon;
        // Get throws if the loaded XAML has no control with this name, and OperationImage below
        // has the same requirement.
        _messageTextBlock = this.Get<TextBlock>("MessageTextBlock");
        var operationImage = this.Get<Image>("OperationImage");
        // The icon is read from the product resources path, and if the file is missing, Bitmap's
        // constructor throws and construction fails.
        operationImage.Source = new Bitmap(Path.Combine(B2BProduct.Current.B2BResourcesPath, "Privotec.App.ico"));
    }

    /// <summary>
    /// æ´æ°æç¤ºä¿¡æ¯
    /// </summary>
    /// <param name="message"></param>
    public void UpdateMessage(string message)
    {
        _messageTextBlock.Text = message;
    }

    public LoginMessageWindow()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);

    }

    private void LoginMessageWindow_PointerPressed(object sender, PointerPressedEventArgs e)
    {
        // Starts a window move from wherever the press lands, unless a child control handled it
        // first. Marking the event handled stops it bubbling further.
        BeginMoveDrag(e);
        e.Handled = true;
    }

    private void ClosedPrivotecIcon_Click(object sender, RoutedEventArgs e)
    {
       LazyClose();
    }

    private void OkButton_Click(object sender, RoutedEventArgs e)
    {
        LazyClose();
    }

    private void LazyClose()
    {
        try
        {
            // The callback runs before the window is hidden or closed.
            OnHideHandle?.Invoke();

            if (!_lazyClose)
            {
                // If the app is not using the classic desktop lifetime, lifetime is null and the
                // next line throws; the catch below then logs it.
                var lifetime = Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;
                if (ReferenceEquals(lifetime.MainWindow, this))
                {
                    // Kill ends the process at once, without a Close call or any shutdown
                    // handlers.
                    Process.GetCurrentProcess().Kill();
                    return;
                }

                Close();
                return;
            }

            // Reached only when _lazyClose is set, and it leaves the window instance alive for
            // reuse.
            Hide();
        }
        catch (Exception exception)
        {
            // Any failure during dismissal is logged and not rethrown, so the click handler never
            // throws.
            Privotec.Core.Protocols.Logger.Error(exception.ToString(), true);
        }
    }
}
