/*
 * Shows a row of category tags above a securities grid and links them to the view model through
 * two bindings. The view model gets a delegate to InitKindBar through InitKindBarHandle and calls
 * it with category names; the page rebuilds the tags and, once, selects the first. Tag clicks
 * reach the panel's handler, which runs KindSelectionChangedCommand with the tag's name and logs
 * the click.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Common;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Widgets;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DrabeTia.Page.ViewModels;

namespace DrabeTia.Page.Pages.SecondLevelPages;

public class ShangQiFuturesPage : PrivotecControl
{
    internal Avalonia.Controls.WrapPanel ShangQiKindBar;
    internal SecurityGridWidget BlockDataGrid;

    /// <summary>
    /// Holds the delegate to InitKindBar; the view model receives it only through the
    /// OneWayToSource binding set up in the constructor.
    /// </summary>
    public static readonly StyledProperty<FuturesKindDataHandle> InitKindBarProperty =
        AvaloniaProperty.Register<ShangQiFuturesPage, FuturesKindDataHandle>(nameof(InitKindBar));


    public static readonly StyledProperty<System.Windows.Input.ICommand> KindSelectionChangedProperty =
        AvaloniaProperty.Register<ShangQiFuturesPage, System.Windows.Input.ICommand>(nameof(KindSelectionChanged));

    public System.Windows.Input.ICommand KindSelectionChanged
    {
        get => GetValue(KindSelectionChangedProperty);
        set => SetValue(KindSelectionChangedProperty, value);
    }

    /// <summary>
    /// Cleared after the first tag is auto-selected, so later rebuilds leave the selection alone.
    /// </summary>
    private bool _isFirstInit = true;

    /// <summary>
    /// Initializes a new instance of the <see cref="ShangQiFuturesPage"/> class.
    /// </summary>
    public ShangQiFuturesPage()
    {
        InitializeComponent();
        BlockDataGrid?.SetTableFocus();
        // Registered on the panel, not on each tag, so tags added later are covered; args.Source
        // tells which tag was clicked.
        ShangQiKindBar?.AddHandler(Button.ClickEvent, TagClickHandler, RoutingStrategies.Direct | RoutingStrategies.Bubble);
        this.SetValue(InitKindBarProperty, new FuturesKindDataHandle(InitKindBar));
        this.Bind(InitKindBarProperty, new Avalonia.Data.Binding("InitKindBarHandle", Avalonia.Data.BindingMode.OneWayToSource));
        this.Bind(KindSelectionChangedProperty, new Avalonia.Data.Binding("KindSelectionChangedCommand", Avalonia.Data.BindingMode.OneWay));
    }

    public void InitKindBar(List<string> nameList, Block block)
    {
        if (!nameList.Any())
        {
            //为空.
            ShangQiKindBar.Children.RemoveRange(1, ShangQiKindBar.Children.Count - 1);//从后面开始删除.
            return;
        }

        // Skips the rebuild when the children after the first already match the name count, e.g.
        // six children and five names, so existing tags keep their checked state.
        if (ShangQiKindBar.Children.Count - 1 == nameList.Count)
        {
            return;
        }
        ShangQiKindBar.Children.RemoveRange(1, ShangQiKindBar.Children.Count - 1);//从后面开始删除.
        foreach (var item in nameList)
        {
            var t = new PrivotecTag() { Content = item, Margin = new Avalonia.Thickness(5, 3, 5, 3) };
            // The name is stored in Tag as a string; the click handler and the first selection
            // both read the key from it.
            t.Tag = item;
            ShangQiKindBar.Children.Add(t);
        }

        if (_isFirstInit && ShangQiKindBar.Children.Count > 0)
        {
            if (ShangQiKindBar.Children[0] is PrivotecTag tag && tag.Tag is string key)
            {
                KindSelectionChanged?.Execute(key);
                tag.IsChecked = true;
                _isFirstInit = false;
            }
        }
    }

    private void TagClickHandler(object sender, RoutedEventArgs args)
    {
        if (args.Source is PrivotecTag tag && tag.Tag is string key)
        {
            KindSelectionChanged?.Execute(key);
            // Logs a left-button click for analytics under this exchange's prefix plus the tag's
            // text; a null Content leaves only the prefix.
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { $"期货_商旗期货." + tag.Content?.ToString()});
        }
    }

    public override void StartRefreshData()
    {
        BlockDataGrid?.SetTableFocus();
    }


    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml) { AvaloniaXamlLoader.Load(this); }
        this.ShangQiKindBar = this.FindNameScope()?.Find<Avalonia.Controls.WrapPanel>("ShangQiKindBar");
        this.BlockDataGrid = this.FindNameScope()?.Find<SecurityGridWidget>("BlockDataGrid");
    }
}
