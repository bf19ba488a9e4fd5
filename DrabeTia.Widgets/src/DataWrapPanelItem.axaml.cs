/*
 * Shows the Items collection as a horizontal row inside itemsControl, whose items panel is the
 * DataStackPanel named dataStack. It exposes that panel's minimum width, maximum width and IsMax
 * flag, with padding added, for the wrap panel to use when sizing. The panel is looked up once in
 * MeasureOverride and cached, and each accessor forces a measure with unbounded size if the lookup
 * has not run yet.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Core;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Media;
using Avalonia.Styling;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.Controls;
using Privotec.Core.Protocols;
using Privotec.Util;
using Privotec.Core.Common;


using System;
using System.Collections;
using System.Collections.Generic;

namespace DrabeTia.Widgets;

public partial class DataWrapPanelItem : PrivotecControl
{
    /// <summary>
    /// Bound in the markup to itemsControl's Padding, which GetMaxWidth and GetMinWidth add to the
    /// panel widths.
    /// </summary>
    public static readonly StyledProperty<Thickness> ItemControlPaddingProperty =
        AvaloniaProperty.Register<DataWrapPanelItem, Thickness>(nameof(ItemControlPadding));
    public static readonly StyledProperty<IEnumerable> ItemsProperty =
        AvaloniaProperty.Register<DataWrapPanelItem, IEnumerable>(nameof(Items));
    /// <summary>
    /// Passed to the inner DataStackPanel through a binding.
    /// </summary>
    public static readonly StyledProperty<List<bool>> EnabledListProperty =
        AvaloniaProperty.Register<DataWrapPanelItem, List<bool>>(nameof(EnabledList));
    /// <summary>
    /// Applied as the margin of every value text block, and defaults to 3 on every side.
    /// </summary>
    public static readonly StyledProperty<Thickness> ItemMarginProperty =
       AvaloniaProperty.Register<DataWrapPanelItem, Thickness>(nameof(ItemMargin), new Thickness(3));

    public Thickness ItemControlPadding
    {
        get => GetValue(ItemControlPaddingProperty);
        set => SetValue(ItemControlPaddingProperty, value);
    }
    public IEnumerable Items
    {
        get => GetValue(ItemsProperty);
        set => SetValue(ItemsProperty, value);
    }
    public List<bool> EnabledList
    {
        get => GetValue(EnabledListProperty);
        set => SetValue(EnabledListProperty, value);
    }
    public Thickness ItemMargin
    {
        get => GetValue(ItemMarginProperty);
        set => SetValue(ItemMarginProperty, value);
    }

    /// <summary>
    /// Stays null until MeasureOverride finds the panel. After that it is reused without another
    /// lookup.
    /// </summary>
    private DataStackPanel? _dataStackPanel = null;
    public bool IsMax
    {
        get
        {
            if (_dataStackPanel == null)
            {
                // An unbounded measure runs MeasureOverride so that the panel can be resolved
                // before it is read.
                Measure(new Size(double.MaxValue, double.MaxValue));
            }
            return _dataStackPanel.IsMax;
        }
        set
        {
            if (_dataStackPanel == null)
            {
                Measure(new Size(double.MaxValue, double.MaxValue));
            }
            // Passes the full-or-compact choice made by the wrap panel down to the inner stack
            // panel.
            _dataStackPanel.IsMax = value;
        }
    }
    public DataWrapPanelItem()
    {
        InitializeComponent();
    }

    public override void StartRefreshData()
    {
        try
        {
            //检查是否为空。
            if (Security != null)
            {
                // Hands the current Security to the refresh command. Any exception is logged with
                // its stack trace and not rethrown.
                StartRefreshDataCommand?.Execute(Security);
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ex.Message + ex.StackTrace, true);
        }
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        var size = base.MeasureOverride(availableSize);
        if (_dataStackPanel == null)
        {
            // The panel comes from the ItemsPanelTemplate, so it is searched for only after the
            // base measure has laid out the item control's content.
            _dataStackPanel = itemsControl.GetVisualChild<DataStackPanel>("dataStack");
        }
        return size;
    }

    public double GetMaxWidth()
    {
        if (_dataStackPanel == null)
        {
            Measure(new Size(double.MaxValue, double.MaxValue));
        }
        // Example: a panel maximum of 200 with a left and right padding of 4 each gives 208.
        return _dataStackPanel.GetMaxWidth() + itemsControl.Padding.Left + itemsControl.Padding.Right;
    }

    public double GetMinWidth()
    {
        if (_dataStackPanel == null)
        {
            Measure(new Size(double.MaxValue, double.MaxValue));
        }
        return _dataStackPanel.GetMinWidth() + itemsControl.Padding.Left + itemsControl.Padding.Right;
    }
}
