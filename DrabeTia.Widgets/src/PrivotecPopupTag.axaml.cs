/*
 * Shows the chosen mode's name on a checkable tag and lets the user pick another mode from a popup
 * list. The down icon opens the popup. While it is open, a tunnel handler on the top level and the
 * window's Deactivated event close it, and both are removed again when it closes. A press on a
 * list row sets SelectedItem, raises SelectedChanged, closes the popup and checks the tag.
 * Checking the tag raises SelectedChanged with the current mode, and a newly assigned list fills
 * in SelectedItem when none is set.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.VisualTree;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.Controls;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrabeTia.Widgets;

public partial class PrivotecPopupTag : UserControl
{
    /// <summary>
    /// Bound one-way into the inner tag's GroupName.
    /// </summary>
    public static readonly StyledProperty<string> GroupNameProperty =
    AvaloniaProperty.Register<PrivotecPopupTag, string>(nameof(GroupName));
    public string GroupName
    {
        get => GetValue(GroupNameProperty);
        set => SetValue(GroupNameProperty, value);
    }
    /// <summary>
    /// Its Name is what the inner tag displays.
    /// </summary>
    public static readonly StyledProperty<PrivotecPopupTagMode> SelectedItemProperty =
        AvaloniaProperty.Register<PrivotecPopupTag, PrivotecPopupTagMode>(nameof(SelectedItem));
    public PrivotecPopupTagMode SelectedItem
    {
        get => GetValue(SelectedItemProperty);
        set => SetValue(SelectedItemProperty, value);
    }
    public static readonly StyledProperty<IEnumerable<PrivotecPopupTagMode>> ItemsProperty =
        AvaloniaProperty.Register<PrivotecPopupTag, IEnumerable<PrivotecPopupTagMode>>(nameof(Items));
    public IEnumerable<PrivotecPopupTagMode> Items
    {
        get => GetValue(ItemsProperty);
        set => SetValue(ItemsProperty, value);
    }
    public static readonly StyledProperty<bool> IsCheckedProperty =
        AvaloniaProperty.Register<PrivotecPopupTag, bool>(nameof(IsChecked));
    public bool IsChecked
    {
        get => GetValue(IsCheckedProperty);
        set => SetValue(IsCheckedProperty, value);
    }
    /// <summary>
    /// Falls back to 0 when the list box was not found by name.
    /// </summary>
    public int Count
    {
        get
        {
            if (_tagListBox != null)
            {
                return _tagListBox.ItemCount;
            }
            return 0;
        }
    }
    public event EventHandler<PrivotecPopupTagMode> SelectedChanged;
    private readonly PrivotecTag _radioTag;
    private readonly TextBlock _tagText;
    private readonly PrivotecIcon _btnDown;
    private readonly Popup _tagPopup;
    private readonly ListBox _tagListBox;
    /// <summary>
    /// Holds the top-level press handler for the current open so TagPopup_Closed can remove it;
    /// null while closed.
    /// </summary>
    private IDisposable _subscritpionOnOpen;
    static PrivotecPopupTag()
    {
        // One class-wide subscription for every instance; the handler sorts out which control
        // changed.
        ItemsProperty.Changed.Subscribe(ItemsPropertyChanged);
    }
    public PrivotecPopupTag()
    {
        InitializeComponent();
        _radioTag = this.FindControl<PrivotecTag>("RadioTag");
        _tagText = this.FindControl<TextBlock>("TagText");
        _btnDown = this.FindControl<PrivotecIcon>("BtnDown");
        _tagPopup = this.FindControl<Popup>("TagPopup");
        _tagListBox = this.FindControl<ListBox>("PrivotecPopupTagListBox");

        _radioTag.IsCheckedChanged += RadioTag_IsCheckedChanged;
        _btnDown.Click += BtnDown_Click;

        _tagPopup.Opened += TagPopup_Opened;
        _tagPopup.Closed += TagPopup_Closed;
    }
    private static void ItemsPropertyChanged(AvaloniaPropertyChangedEventArgs args)
    {
        //执行条件：属性值是列表 并且sender是HevoPopupTag
        if (args.NewValue is IEnumerable<PrivotecPopupTagMode> data && args.Sender is PrivotecPopupTag privotecPopupTag)
        {
            // Any sequence of modes, list or array, seeds the selection. An existing selection is
            // kept; otherwise the first mode is taken, or null for an empty sequence.
            privotecPopupTag.SelectedItem = privotecPopupTag.SelectedItem == null ? data.FirstOrDefault() : privotecPopupTag.SelectedItem;
        }
    }
    private void RadioTag_IsCheckedChanged(object sender, RoutedEventArgs e)
    {
        // Only the change to checked raises SelectedChanged; unchecking raises nothing.
        if (_radioTag?.IsChecked == true)
        {
            if (SelectedItem != null)
            {
                SelectedChanged?.Invoke(this, SelectedItem);
            }
        }
    }
    private void BtnDown_Click(object sender, RoutedEventArgs e)
    {
        _tagPopup.IsOpen = true;
    }

    private void TagPopup_Opened(object sender, EventArgs e)
    {
        if (this.GetVisualRoot() is TopLevel topLevel)
        {
            // Tunnel routing sees the press before child controls handle it. A press inside the
            // popup comes from the popup's own root, so only presses in the main window close it.
            _subscritpionOnOpen = topLevel.AddDisposableHandler(InputElement.PointerPressedEvent, (s, c) =>
            {
                if (_tagPopup.IsOpen && c.Source is Visual v && v.GetVisualRoot() == topLevel)//关闭条件
                {
                    _tagPopup.IsOpen = false;
                }
            }, RoutingStrategies.Tunnel);
        }
        if (this.GetVisualRoot() is Window root)
        {
            root.Deactivated += Root_Deactivated;
        }
        // Marks the current mode in the list; a mode not in Items, or null Items, gives -1,
        // meaning no row.
        _tagListBox.SelectedIndex = Items?.ToList().IndexOf(SelectedItem) ?? -1;
    }

    private void TagPopup_Closed(object sender, EventArgs e)
    {
        if (this.GetVisualRoot() is Window root)
        {
            root.Deactivated -= Root_Deactivated;
        }
        // Disposing on every close stops handlers piling up over repeated opens.
        _subscritpionOnOpen?.Dispose();
        _subscritpionOnOpen = null;
    }
    private void Root_Deactivated(object sender, EventArgs e)
    {
        _tagPopup.IsOpen = false;
    }
    private void ListItem_PointerPressed(object sender, PointerPressedEventArgs e)
    {
        if (sender is Grid grid)
        {
            // Each row's Grid.Tag is bound to its own mode, so Equals finds the pressed one; if
            // several match, the last one wins.
            foreach (var item in Items)
            {
                if (item.Equals(grid.Tag))
                {
                    SelectedItem = item;
                }
            }
            // Raised even when no row matched, with the previous SelectedItem.
            SelectedChanged?.Invoke(this, SelectedItem);
        }
        //只要点击就是true，已经点击过的点击收起不会再次触发 属性变更改变数值
        _tagPopup.IsOpen = false;
        // Flows through the binding to the inner tag's IsChecked.
        IsChecked = true;
    }
}
