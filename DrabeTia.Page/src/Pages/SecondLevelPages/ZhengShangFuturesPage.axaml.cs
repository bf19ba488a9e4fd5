/*
 * Puts category tags above a securities grid and lets the view model drive them. A delegate to
 * InitKindBar is pushed to the view model's InitKindBarHandle, which calls it with category names
 * to rebuild the tag row; on the first such call the first tag is checked and its name sent to
 * KindSelectionChangedCommand. Later clicks go through the panel's handler, which runs the same
 * command and records the click for analytics.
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

public class ZhengShangFuturesPage : PrivotecControl
{
    internal Avalonia.Controls.WrapPanel ZhengShangKindBar;
    internal SecurityGridWidget BlockDataGrid;

    /// <summary>
    /// Carries the InitKindBar delegate; the constructor sets it and then binds it OneWayToSource
    /// so the view model can call back into the page.
    /// </summary>
    public static readonly StyledProperty<FuturesKindDataHandle> InitKindBarProperty =
        AvaloniaProperty.Register<ZhengShangFuturesPage, FuturesKindDataHandle>(nameof(InitKindBar));


    public static readonly StyledProperty<System.Windows.Input.ICommand> KindSelectionChangedProperty =
        AvaloniaProperty.Register<ZhengShangFuturesPage, System.Windows.Input.ICommand>(nameof(KindSelectionChanged));

    public System.Windows.Input.ICommand KindSelectionChanged
    {
        get => GetValue(KindSelectionChangedProperty);
        set => SetValue(KindSelectionChangedProperty, value);
    }

    /// <summary>
    /// Makes the automatic first selection happen at most once per page instance.
    /// </summary>
    private bool _isFirstInit = true;

    /// <summary>
    /// Initializes a new instance of the <see cref="ZhengShangFuturesPage"/> class.
    /// </summary>
    public ZhengShangFuturesPage()
    {
        InitializeComponent();
        BlockDataGrid?.SetTableFocus();
        // Direct plus Bubble lets the panel catch Click events raised by its child tags, including
        // ones added after construction.
        ZhengShangKindBar?.AddHandler(Button.ClickEvent, TagClickHandler, RoutingStrategies.Direct | RoutingStrategies.Bubble);
        this.SetValue(InitKindBarProperty, new FuturesKindDataHandle(InitKindBar));
        // The local value is set just before this binding so the binding has a handle to write to
        // the source.
        this.Bind(InitKindBarProperty, new Avalonia.Data.Binding("InitKindBarHandle", Avalonia.Data.BindingMode.OneWayToSource));
        this.Bind(KindSelectionChangedProperty, new Avalonia.Data.Binding("KindSelectionChangedCommand", Avalonia.Data.BindingMode.OneWay));
    }

    public void InitKindBar(List<string> nameList, Block block)
    {
        if (!nameList.Any())
        {
            //为空.
            ZhengShangKindBar.Children.RemoveRange(1, ZhengShangKindBar.Children.Count - 1);//从后面开始删除.
            return;
        }

        // Equal counts end the call early, e.g. four names and five children, leaving the current
        // tags untouched.
        if (ZhengShangKindBar.Children.Count - 1 == nameList.Count)
        {
            return;
        }
        ZhengShangKindBar.Children.RemoveRange(1, ZhengShangKindBar.Children.Count - 1);//从后面开始删除.
        foreach (var item in nameList)
        {
            var t = new PrivotecTag() { Content = item, Margin = new Avalonia.Thickness(5, 3, 5, 3) };
            t.Tag = item;
            ZhengShangKindBar.Children.Add(t);
        }

        // Executes the command before checking the tag, and clears the flag only if the first
        // child is a tag with a string key.
        if (_isFirstInit && ZhengShangKindBar.Children.Count > 0)
        {
            if (ZhengShangKindBar.Children[0] is PrivotecTag tag && tag.Tag is string key)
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
            // Reports the click with no key and a left-button-down, labelled by this exchange's
            // prefix and the tag's text.
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { $"期货_郑商期." + tag.Content?.ToString() });
        }
    }

    public override void StartRefreshData()
    {
        BlockDataGrid?.SetTableFocus();
    }


    /// <summary>
    /// Loads the markup, then fetches the named controls; a failed lookup leaves a field null,
    /// which the constructor's null-conditional calls allow for.
    /// </summary>
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml) { AvaloniaXamlLoader.Load(this); }
        this.ZhengShangKindBar = this.FindNameScope()?.Find<Avalonia.Controls.WrapPanel>("ZhengShangKindBar");
        this.BlockDataGrid = this.FindNameScope()?.Find<SecurityGridWidget>("BlockDataGrid");
    }
}
