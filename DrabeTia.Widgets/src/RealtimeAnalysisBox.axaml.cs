/*
 * Shows a title and a clickable message that act as a link. The control binds its own styled
 * properties as its data context, shows a hand cursor over the message, and on a press opens Url
 * in the system browser and then closes the window that holds it. A press does nothing when Url is
 * null or empty.
 */
using System;
using Avalonia.Controls;
using CefNet.Avalonia.PrivotecCef;
using Avalonia;
using Privotec.Core.Protocols;
using DrabeTia.UI.Avalonia.Helpers;
using DrabeTia.UI.Avalonia.Input;

namespace DrabeTia.Widgets;

public partial class RealtimeAnalysisBox : UserControl,IHotKey
{
    public static readonly StyledProperty<string> MessageProperty =
        AvaloniaProperty.Register<ConfirmBox, string>(nameof(Message));
    public static readonly StyledProperty<string> MessageTitleProperty =
        AvaloniaProperty.Register<ConfirmBox, string>(nameof(MessageTitle));

    public static readonly StyledProperty<string> UrlProperty =
        AvaloniaProperty.Register<ConfirmBox, string>(nameof(Url));

    /// <summary>
    /// 消息
    /// </summary>
    public string Message
    {
        get => GetValue(MessageProperty);
        set => SetValue(MessageProperty, value);
    }
    public string MessageTitle
    {
        get => GetValue(MessageTitleProperty);
        set => SetValue(MessageTitleProperty, value);
    }

    public string Url
    {
        get => GetValue(UrlProperty);
        set => SetValue(UrlProperty, value);
    }

    public static readonly StyledProperty<bool> IsShowSubTitleProperty =
        AvaloniaProperty.Register<ConfirmBox, bool>(nameof(IsShowSubTitle));

    /// <summary>
    /// 是否显示子标题
    /// </summary>
    public bool IsShowSubTitle
    {
        get => GetValue(IsShowSubTitleProperty);
        set => SetValue(IsShowSubTitleProperty, value);
    }


    public RealtimeAnalysisBox()
    {
        InitializeComponent();
        // Using the control itself as DataContext is what lets the XAML bindings to Message and
        // MessageTitle read these properties.
        this.DataContext = this;

        // The lookup uses the Name set in the XAML, so both must change together.
        var messageTb = this.FindControl<TextBlock>("messageTb");
        messageTb.PointerEntered += (sender, e) =>
        {
            messageTb.Cursor = Cursors.Hand;
        };

        messageTb.PointerPressed += (sender, e) =>
        {
            if (string.IsNullOrEmpty(Url) == false)
            {
                try
                {
                    // The window closes only after the browser call returns. If that call throws,
                    // Close is skipped and the window stays open.
                    BrowserCommand.OpenUrl(Url, WebBrowser.SystemBrowser);
                    //关闭当前
                    var parentWindow = DrabeTia.UI.Avalonia.Helpers.Helper.GetParentWindow(this);
                    parentWindow.Close();
                }
                catch (Exception exception)
                {
                    // Failures go to the log and are not rethrown, so a bad link leaves the panel
                    // as it was.
                    Logger.Info($"{nameof(RealtimeAnalysisBox)}打开URL失败:{exception}", true);
                }
            }
        };

    }


}
