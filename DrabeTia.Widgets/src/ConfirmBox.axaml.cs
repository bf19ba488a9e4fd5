/*
 * Shows a borderless, topmost confirmation window and reports the user's choice through a
 * callback. ShowDialog stores the callback, resolves a parent and opens the window. The Yes, No
 * and close buttons, plus Enter and Escape, all go through ReturnResult, which calls that callback
 * and then hides the window.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using DrabeTia.UI.Avalonia.Input;
using DrabeTia.UI.ViewBase;
using Avalonia.Input;
using Privotec.Util;

namespace DrabeTia.Widgets
{
    public partial class ConfirmBox : WindowImplBase, IHotKey
    {
        /// <summary>
        /// Defaults to false and is not inherited, but ShowDialog overwrites it with its own
        /// parameter, which defaults to true.
        /// </summary>
        public static readonly StyledProperty<bool> IsShowSubTitleProperty =
            AvaloniaProperty.Register<ConfirmBox, bool>(nameof(IsShowSubTitle), defaultValue: false, false);

        /// <summary>
        /// Set by each ShowDialog call and may be null, in which case a choice only hides the
        /// window.
        /// </summary>
        private Action<MessageResult> _selectAction;

        public bool IsShowSubTitle
        {
            get => GetValue(IsShowSubTitleProperty);
            set => SetValue(IsShowSubTitleProperty, value);
        }

        private Image titleImage;
        private TextBlock messageTextBlock;

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            titleImage = this.FindControl<Image>(nameof(titleImage));
            messageTextBlock = this.FindControl<TextBlock>(nameof(messageTextBlock));
        }

        public ConfirmBox()
        {
            InitializeComponent();
            // Enter counts as Yes and Escape as Cancel, matching the Yes button and the close
            // icon.
            this.RegisterWindowHotKey((_, e) =>
            {
                if (e.Key == Key.Escape)
                {
                    ReturnResult(MessageResult.Cancel);
                }
                else if (e.Key == Key.Enter)
                {
                    ReturnResult(MessageResult.Yes);
                }
            }, new HotKeyRegisterPara(Key.Enter), new HotKeyRegisterPara(Key.Escape));
            
            // Lets the XAML title TextBlock bind to this window's own Title.
            DataContext = this;
            titleImage.Source = Application.Current.GetBitmap();
        }

        public void ShowDialog(string title, string message, Action<MessageResult> action = null, bool isShowSubTitle = true,
            Window parent = null)
        {
            IsShowSubTitle = isShowSubTitle;

            Title = string.IsNullOrEmpty(title) ? "提示" : title;
            _selectAction = action;
            // With no parent given, the desktop main window becomes the owner.
            if (parent == null)
                parent = (Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)!.MainWindow;

            // The returned task is not awaited, so the lines below run once the window has been
            // opened.
            base.ShowDialog(parent);

            (messageTextBlock as TextBlock)!.Text = message;
            // The message is set after showing, so height sizing is re-applied to fit the wrapped
            // text.
            SizeToContent = SizeToContent.Height;
            InvalidateVisual();
            this.Focus();
        }

        private void CancelSelected(object sender, RoutedEventArgs e) => ReturnResult(MessageResult.Cancel);

        private void YesSelected(object sender, RoutedEventArgs e) => ReturnResult(MessageResult.Yes);

        private void NoSelected(object sender, RoutedEventArgs e) => ReturnResult(MessageResult.No);

        private void ReturnResult(MessageResult result)
        {
            // The callback runs before Hide, so it sees the window still open.
            _selectAction?.Invoke(result);
            Hide();
        }
    }
}
