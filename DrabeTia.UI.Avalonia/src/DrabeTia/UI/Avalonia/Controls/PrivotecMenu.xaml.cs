/*
 * Drop-down menu that opens a popup listing menu items and closes it on an outside pointer
 * release, on window deactivation, on a release in the list or when the control leaves the visual
 * tree. Opening the popup registers a tunnelling pointer handler on the top level and a window
 * Deactivated handler, and closing it removes both, so handlers do not pile up across openings.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.VisualTree;
using DrabeTia.Glue.TypeExtension;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;

namespace DrabeTia.UI.Avalonia.Controls;

public class PrivotecMenu : UserControl
{

    readonly Popup _popup;
    readonly ListBox _listBox;

    /// <summary>
    /// Token for the top-level pointer handler; it exists only while the popup is open and is
    /// disposed and cleared in Popup_Closed.
    /// </summary>
    IDisposable _subscritpionOnOpen;

    public static readonly StyledProperty<IEnumerable<Glue.MenuItemData>> ItemsProperty =
            AvaloniaProperty.Register<PrivotecMenu, IEnumerable<Glue.MenuItemData>>(nameof(Items), null);
    public IEnumerable<Glue.MenuItemData> Items
    {
        get { return GetValue(ItemsProperty); }
        set { SetValue(ItemsProperty, value); }
    }

    public static readonly StyledProperty<string> TitleProperty =
            AvaloniaProperty.Register<PrivotecMenu, string>(nameof(Title), null);
    public string Title
    {
        get { return GetValue(TitleProperty); }
        set { SetValue(TitleProperty, value); }
    }

    public static readonly StyledProperty<IDataTemplate> ItemTemplateProperty =
            AvaloniaProperty.Register<PrivotecMenu, IDataTemplate>(nameof(ItemTemplate), null);
    public IDataTemplate ItemTemplate
    {
        get { return GetValue(ItemTemplateProperty); }
        set { SetValue(ItemTemplateProperty, value); }
    }

    public static readonly StyledProperty<bool> IsDropDownOpenProperty =
            AvaloniaProperty.Register<PrivotecMenu, bool>(nameof(IsDropDownOpen), false);
    public bool IsDropDownOpen
    {
        get { return GetValue(IsDropDownOpenProperty); }
        set { SetValue(IsDropDownOpenProperty, value); }
    }

    public static readonly StyledProperty<StreamGeometry> IconProperty =
            AvaloniaProperty.Register<PrivotecMenu, StreamGeometry>(nameof(Icon), null);
    public StreamGeometry Icon
    {
        get { return GetValue(IconProperty); }
        set { SetValue(IconProperty, value); }
    }


    public PrivotecMenu()
    {
        InitializeComponent();
        _popup = this.FindControl<Popup>("popup");
        _listBox = this.FindControl<ListBox>("lstItems");
        _popup.Opened += Popup_Opened;
        _popup.Closed += Popup_Closed;
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }

    private void Popup_Closed(object sender, EventArgs e)
    {
        if (VisualRoot is Window window)
        {
            window.Deactivated -= Root_Deactivated;
        }

        _subscritpionOnOpen?.Dispose();
        _subscritpionOnOpen = null;
    }

    /// <summary>
    /// Tunnelling lets the top level see the release before child controls handle it. Only releases
    /// whose source shares this top-level root close the popup, so clicks in content hosted under a
    /// different visual root, such as the popup's own, leave it open.
    /// </summary>
    private void Popup_Opened(object sender, EventArgs e)
    {
        if (VisualRoot is TopLevel top)
        {
            _subscritpionOnOpen = top.AddDisposableHandler(PointerReleasedEvent, (s, n) =>
            {
                if (_popup.IsOpen &&
                    (n.Source as IVisual).GetVisualRoot() == top)
                {
                    _popup.IsOpen = false;
                }
            }, RoutingStrategies.Tunnel);
        }
        if (VisualRoot is Window window)
        {
            window.Deactivated += Root_Deactivated;
        }
    }

    private void Root_Deactivated(object sender, EventArgs e)
    {
        _popup.IsOpen = false;
    }

    /// <summary>
    /// Only opens; every closing path goes through the handlers registered on open, the list
    /// release or detachment.
    /// </summary>
    private void ButtonBase_OnClick(object e, RoutedEventArgs n)
    {
        _popup.IsOpen = true;
    }

    private void ListBox_PointerReleased(object sender, RoutedEventArgs e)
    {
        _popup.IsOpen = false;
    }

    /// <summary>
    /// Closing here runs Popup_Closed, so the pointer subscription is disposed when the control
    /// leaves the tree.
    /// </summary>
    protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
    {
        _popup.IsOpen = false;
        base.OnDetachedFromVisualTree(e);
    }


}
