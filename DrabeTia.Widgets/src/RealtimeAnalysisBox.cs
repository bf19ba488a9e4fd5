/*
 * A user control that shows a titled message and an optional link. Message, MessageTitle, Url and
 * IsShowSubTitle are styled properties for the XAML to bind. Pressing the text opens Url in the
 * built-in browser through PrivotecCef and closes the window that contains the control. Any
 * exception from opening the link or closing the window is logged and not rethrown.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using DrabeTia.UI.Avalonia.Helpers;
using DrabeTia.UI.Avalonia.Input;
using System;

namespace DrabeTia.Widgets
{
    public class RealtimeAnalysisBox : UserControl,IHotKey
    {
        public static readonly StyledProperty<string> MessageProperty =
        AvaloniaProperty.Register<ConfirmBox, string>(nameof(Message));

        public string Message
        {
            get { return GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        public static readonly StyledProperty<string> MessageTitleProperty =
                AvaloniaProperty.Register<ConfirmBox, string>(nameof(MessageTitle));

        public string MessageTitle
        {
            get { return GetValue(MessageTitleProperty); }
            set { SetValue(MessageTitleProperty, value); }
        }

        public static readonly StyledProperty<string> UrlProperty =
                AvaloniaProperty.Register<ConfirmBox, string>(nameof(Url));

        public string Url
        {
            get { return GetValue(UrlProperty); }
            set { SetValue(UrlProperty, value); }
        }

        public static readonly StyledProperty<bool> IsShowSubTitleProperty =
        AvaloniaProperty.Register<ConfirmBox, bool>(nameof(IsShowSubTitle));

        public bool IsShowSubTitle
        {
            get { return GetValue(IsShowSubTitleProperty); }
            set { SetValue(IsShowSubTitleProperty, value); }
        }

        private void TextBlock_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            // An empty or null Url makes the press do nothing.
            if (!string.IsNullOrEmpty(Url))
            {
                try
                {
                    CefNet.Avalonia.PrivotecCef.BrowserCommand.OpenUrl(Url);
                    // Runs only after OpenUrl returns normally, so a failed open leaves the window
                    // open.
                    DrabeTia.UI.Avalonia.Helpers.Helper.GetParentWindow(this).Close();
                }
                catch (Exception ex)
                {
                    // Failures are logged at Info level and swallowed, so the pointer handler
                    // never throws.
                    Privotec.Core.Protocols.Logger.Info($"{nameof(RealtimeAnalysisBox)}打开URL失败:{ex}");
                }
            }
        }
    }
}
