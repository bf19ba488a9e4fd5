/*
 * Provides a reusable modal confirmation window with Yes, No and Cancel results. The constructor
 * loads the XAML, maps Escape to Cancel and Enter to Yes, and caches the message text block.
 * ShowDialog stores the caller's callback, opens the window over a parent (the main window by
 * default), and then fills in the message. Each button or hot key goes through ReturnResult, which
 * invokes the callback and hides the window so the same instance can be shown again.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Privotec.Util;
using DrabeTia.UI.Avalonia.Input;
using DrabeTia.Util;
using System;

namespace DrabeTia.Widgets
{
    public class ConfirmBox : Window, IHotKey
    {
        /// <summary>
        /// Replaced on every ShowDialog call, so only the most recent caller's callback receives
        /// the result.
        /// </summary>
        private Action<MessageResult> _selectAction;
        public static readonly StyledProperty<bool> IsShowSubTitleProperty =
       AvaloniaProperty.Register<ConfirmBox, bool>(nameof(IsShowSubTitle));

        public bool IsShowSubTitle
        {
            get { return GetValue(IsShowSubTitleProperty); }
            set { SetValue(IsShowSubTitleProperty, value); }
        }

        private readonly TextBlock _messageTextBlock;

        public ConfirmBox()
        {
            AvaloniaXamlLoader.Load(this);
            this.InitScaling();
            this.RegisterWindowHotKey((sender, e) =>
            {
                if (e.Key == Key.Escape)
                {
                    this.ReturnResult(MessageResult.Cancel);
                }
                else if (e.Key == Key.Enter)
                {
                    this.ReturnResult(MessageResult.Yes);
                }
            }, new HotKeyRegisterPara(Key.Enter), new HotKeyRegisterPara(Key.Escape));
            // The window is its own DataContext so the XAML can bind to IsShowSubTitle.
            this.DataContext = this;
            _messageTextBlock = this.FindControl<TextBlock>("messageTextBlock");
            var titleImage = this.FindControl<Image>("titleImage");
            titleImage.Source = Avalonia.Application.Current.GetBitmap();
        }

        public void ShowDialog(string title, string message, Action<MessageResult> action = null, bool isShowSubTitle = true, Window parent = null)
        {
            this.IsShowSubTitle = isShowSubTitle;
            Title = string.IsNullOrEmpty(title) ? "提示" : title;
            _selectAction = action;
            if (parent == null)
            { parent = (Avalonia.Application.Current.ApplicationLifetime as Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime).MainWindow; }
            // The task from ShowDialog is not awaited, so the lines below run while the dialog is
            // already open and the result arrives only through _selectAction.
            this.ShowDialog(parent);
            _messageTextBlock.Text = message;

            // Lets the height follow the message that was just set, with the width unchanged.
            this.SizeToContent = SizeToContent.Height;
            this.InvalidateVisual();
            FocusManager.Instance.Focus(this, NavigationMethod.Unspecified, KeyModifiers.None);
        }

        private void CancelSelected(object sender, Avalonia.Interactivity.RoutedEventArgs e)
        {
            ReturnResult(MessageResult.Cancel);
        }

        private void YesSelected(object sender, Avalonia.Interactivity.RoutedEventArgs e)
        {
            ReturnResult(MessageResult.Yes);
        }

        private void NoSelected(object sender, Avalonia.Interactivity.RoutedEventArgs e)
        {
            ReturnResult(MessageResult.No);
        }

        private void ReturnResult(MessageResult result)
        {
            _selectAction?.Invoke(result);
            // Hide rather than Close keeps this window reusable, since MessageBox keeps a single
            // lazy instance and Avalonia cannot show a closed window again.
            Hide();
        }
    }
}
