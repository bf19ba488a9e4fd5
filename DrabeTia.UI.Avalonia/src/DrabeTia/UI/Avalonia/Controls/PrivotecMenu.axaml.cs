/*
 * A user control that shows a title and icon and, when tapped, opens a popup holding a list box
 * bound to Items and ItemTemplate. The constructor finds the named title panel, popup and list box
 * in the markup and wires tap handlers: tapping the title opens the popup, and tapping the list
 * closes it. Opening the popup registers a tunnelling pointer-release handler on the top level
 * and, when that root is a Window, a Deactivated handler. Closing the popup removes both, so these
 * handlers exist only while the popup is open.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Platform;
using Avalonia.Reactive;
using Avalonia.Styling;
using Avalonia.VisualTree;
using DrabeTia.Glue;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

namespace DrabeTia.UI.Avalonia.Controls;

public partial class PrivotecMenu : UserControl
{
    public IEnumerable<MenuItemData> Items
    {
        get { return GetValue(ItemsProperty); }
        set { SetValue(ItemsProperty, value); }
    }

    /// <summary>
    /// The menu title displayed in the top button, for example: 'File'
    /// </summary>
    public string Title
    {
        get { return GetValue(TitleProperty); }
        set { SetValue(TitleProperty, value); }
    }

    public IDataTemplate? ItemTemplate
    {
        get { return GetValue(ItemTemplateProperty); }
        set { SetValue(ItemTemplateProperty, value); }
    }

    /// <summary>
    /// The markup binds this to the popup's IsVisible, while the code below opens and closes the
    /// popup through Popup.IsOpen instead.
    /// </summary>
    public bool IsDropDownOpen
    {
        get { return GetValue(IsDropDownOpenProperty); }
        set { SetValue(IsDropDownOpenProperty, value); }
    }

    public StreamGeometry? Icon
    {
        get { return GetValue(IconProperty); }
        set { SetValue(IconProperty, value); }
    }

    public static readonly StyledProperty<IEnumerable<MenuItemData>> ItemsProperty =
       AvaloniaProperty.Register<PrivotecMenu, IEnumerable<MenuItemData>>(nameof(Items));

    public static readonly StyledProperty<string> TitleProperty =
        AvaloniaProperty.Register<PrivotecMenu, string>(nameof(Title));

    public static readonly StyledProperty<IDataTemplate> ItemTemplateProperty =
        AvaloniaProperty.Register<PrivotecMenu, IDataTemplate>(nameof(ItemTemplate));

    public static readonly StyledProperty<bool> IsDropDownOpenProperty =
        AvaloniaProperty.Register<PrivotecMenu, bool>(nameof(IsDropDownOpen));

    public static readonly StyledProperty<StreamGeometry> IconProperty =
        AvaloniaProperty.Register<PrivotecMenu, StreamGeometry>(nameof(Icon));

    private readonly Popup _popup;
    private readonly ListBox _listBox;
    /// <summary>
    /// Holds the top-level pointer-release registration made in Popup_Opened; it is disposed and
    /// set to null in Popup_Closed.
    /// </summary>
    private IDisposable? _subscritpionOnOpen;

    public PrivotecMenu()
    {
        InitializeComponent();

        // The lookup strings must match the x:Name values titleStack, popup and lstItems in the
        // markup.
        var titleStack = this.FindControl<StackPanel>("titleStack");
        _popup = this.FindControl<Popup>(nameof(popup));
        _listBox = this.FindControl<ListBox>(nameof(lstItems));

        titleStack.Tapped += (_, _) =>
        {
            _popup.IsOpen = true;
        };

        //  This stops 'double tap' from propagating and break things
        titleStack.DoubleTapped += (obj, arg) => arg.Handled = true;

        // Any tap inside the list box closes the popup, so choosing an entry also dismisses the
        // menu.
        _listBox.Tapped += (sender, e) =>
        {
            _popup.IsOpen = false;
        };
        _popup.Opened += Popup_Opened;
        _popup.Closed += Popup_Closed;
    }

    /// <summary>
    /// Mirrors Popup_Opened: the Deactivated handler is removed only when the root is a Window, and
    /// disposing the subscription detaches the pointer handler.
    /// </summary>
    private void Popup_Closed(object? sender, EventArgs e)
    {
        if (this.GetVisualRoot() is Window root)
            root.Deactivated -= Root_Deactivated;

        // Remove the handler
        _subscritpionOnOpen?.Dispose();
        _subscritpionOnOpen = null;
    }

    private void Popup_Opened(object? sender, EventArgs e)
    {
        // Tunnelling from the top level lets the handler see releases before child controls do,
        // and releases already marked handled are skipped. A release whose source has a different
        // visual root is ignored, so only a release within this root closes the popup.
        if (this.GetVisualRoot() is TopLevel toplevel)
        {
            // PointerReleasedEvent must be create on TopLevel, in case window look like a popup
            _subscritpionOnOpen = toplevel.AddDisposableHandler(PointerReleasedEvent, (s, i) =>
            {
                // Compare TopLevel here, use visual instead of control,
                // in case popups open from another popup

                if (_popup.IsOpen
                   && (i.Source as Visual)?.GetVisualRoot() == toplevel)
                {
                    _popup.IsOpen = false;
                }

            }, RoutingStrategies.Tunnel, handledEventsToo: false);
        }

        // Only a Window root gets the Deactivated hook, so losing focus closes the menu; other top
        // levels do not.
        if (this.GetVisualRoot() is Window root)
        {
            root.Deactivated += Root_Deactivated;
        }
    }

    private void Root_Deactivated(object? sender, EventArgs e)
    {
        _popup.IsOpen = false;
    }

    /// <summary>
    /// Closing here raises the popup's Closed event, which runs Popup_Closed and removes its
    /// handlers.
    /// </summary>
    protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
    {
        _popup.IsOpen = false;
        base.OnDetachedFromVisualTree(e);
    }
}
