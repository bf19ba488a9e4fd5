/*
 * A message window whose text can be replaced at any time through UpdateMessage. The constructor
 * takes whether dismissing should hide or close, sets the window icon and loads the image from
 * disk. Both the close icon and the OK button go through LazyClose, which notifies OnHideHandle
 * subscribers and then hides or closes the window.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.Media.Imaging;
using Privotec.Core.Protocols;
using System;
using System.IO;

namespace DrabeTia.B2BApp.B2BBase
{
    public partial class LoginMessageWindow : Window
    {
        private readonly TextBlock _messageTextBlock;

        /// <summary>
        /// True makes LazyClose only hide the window, so the same instance can be shown again;
        /// false closes it, after which it cannot be reshown.
        /// </summary>
        private readonly bool _lazyClose;

        public event Action OnHideHandle;

        public LoginMessageWindow(bool isLazyClose) : this()
        {
            _lazyClose = isLazyClose;

            this.Icon = App.WindowIcon;

            // Get throws if the XAML has no control with this name, so the names here must match
            // the markup.
            _messageTextBlock = this.Get<TextBlock>("MessageTextBlock");

            var operationImage = this.Get<Image>("OperationImage");

            // The icon file is read from disk during construction, so a missing file under
            // B2BResourcesPath makes the constructor throw.
            operationImage.Source = new Bitmap(Path.Combine(B2BProduct.Current.B2BResourcesPath, "Privotec.App.ico"));
        }

        public void UpdateMessage(string message)
        {
            _messageTextBlock.Text = message;
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        private void LoginMessageWindow_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            // A press that reaches the window starts a native move, so the window can be dragged
            // from anywhere not handled by a child control.
            this.BeginMoveDrag(e);

            e.Handled = true;
        }

        private void ClosedPrivotecIcon_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e)
        {
            LazyClose();
        }

        private void OkButton_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e)
        {
            LazyClose();
        }

        private void LazyClose()
        {
            try
            {
                // Subscribers run before the hide or close, and any exception from them or from
                // Close/Hide is logged instead of reaching the click handler.
                OnHideHandle?.Invoke();

                if (!_lazyClose)
                {
                    Close();
                }
                else
                {
                    Hide();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString(), true);
            }
        }
    }
}
