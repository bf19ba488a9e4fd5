/*
 * Builds a bar of kind tags at run time and switches the quote grid by kind. The page hands a
 * FuturesKindDataHandle that wraps InitKindBar to the DataContext's InitKindBarHandle, so the view
 * model calls back into the page to fill the bar. Tag clicks bubble to one handler, which runs
 * KindSelectionChanged with the tag's name and reports the click to PrivotecCbas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Widgets;
using Privotec.Core;
using Privotec.Cbas;
using DrabeTia.Page.ViewModels;

namespace DrabeTia.Page.Pages.SecondLevelPages;

/// <summary>
/// 期货品种页面
/// </summary>
public partial class ShangNengFuturesPage : PrivotecControl
{
    /// <summary>
    /// 绑定交易所品种菜单条
    /// </summary>
    public static readonly StyledProperty<FuturesKindDataHandle?> InitKindBarProperty =
        AvaloniaProperty.Register<ShangNengFuturesPage, FuturesKindDataHandle?>(nameof(InitKindBar));

    /// <summary>
    /// 改变品种菜单请求
    /// </summary>
    public static readonly StyledProperty<ICommand?> KindSelectionChangedProperty =
        AvaloniaProperty.Register<ShangNengFuturesPage, ICommand?>(nameof(KindSelectionChanged));
    public ICommand? KindSelectionChanged
    {
        get => GetValue(KindSelectionChangedProperty);
        set => SetValue(KindSelectionChangedProperty, value);
    }

    //第一次初始化Bar标记（此标记为屏幕内部没有样式的梳理的临时方案）
    private bool _isFirstInit=true;
    public ShangNengFuturesPage()
    {
        InitializeComponent();

        //初始焦点
        BlockDataGrid?.SetTableFocus();

        //增加对更改合约菜单的点击逻辑
        ShangNengKindBar.AddHandler(Button.ClickEvent, TagClickHandler);

        // The handle is set locally before binding, so the OneWayToSource binding pushes it out to
        // the view model instead of reading a value back.
        SetValue(InitKindBarProperty, new FuturesKindDataHandle(InitKindBar));
        this.Bind(InitKindBarProperty, new Binding("InitKindBarHandle") { Mode = BindingMode.OneWayToSource });
        this.Bind(KindSelectionChangedProperty, new Binding("KindSelectionChangedCommand"));
    }

    /// <summary>
    /// 提供初始化动态菜单的操作
    /// </summary>
    /// <param name="nameList"></param>
    /// <param name="block"></param>
    public void InitKindBar(List<string> nameList,Block block)
    {
        // An empty list strips every tag after index 0 and leaves the current selection and the
        // first-build flag untouched.
        if (!nameList.Any())
        {
            ShangNengKindBar.Children.RemoveRange(1, ShangNengKindBar.Children.Count - 1);
            return;
        }
        //比较TAGS
        if (ShangNengKindBar.Children.Count - 1 != nameList.Count)
        {
            ShangNengKindBar.Children.RemoveRange(1, ShangNengKindBar.Children.Count - 1);

            foreach (var item in nameList)
            {
                var privotecTag = new PrivotecTag()
                {
                    Content = item,
                    Margin = new Thickness(5,3),
                    Tag = item
                };
                // The name is kept in Tag as well as Content, because the click handler and
                // first-build selection pass Tag as the command argument.
                ShangNengKindBar.Children.Add(privotecTag);
            }

            // Only the first build auto-selects: it runs the command with the first child's kind
            // and checks that tag. The flag stays set if that child holds no string Tag.
            if (_isFirstInit)
            {
                if (ShangNengKindBar.Children.Count>0)
                {
                    if (ShangNengKindBar.Children[0] is PrivotecTag privotecTag&&privotecTag.Tag is string kind)
                    {
                        KindSelectionChanged?.Execute(kind);
                        privotecTag.IsChecked = true;
                        _isFirstInit = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 品种菜单的操作点击响应
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    private void TagClickHandler(object? sender, RoutedEventArgs args)
    {
        if (args.Source is PrivotecTag tag && tag.Tag is string kindChangedCommand)
        {
            KindSelectionChanged?.Execute(kindChangedCommand);
            //回传cbas ，block.name
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new[] { "期货_大连商期." + tag.Content.ToString() });

        }
    }

    /// <summary>
    /// 恢复到切换到该单元时的状态，一般(左键进入,F6进入)
    /// </summary>
    public override void StartRefreshData()
    {
        // Runs when the page is re-entered and puts keyboard focus back on the grid, as the
        // constructor does at creation.
        BlockDataGrid?.SetTableFocus();
    }

}
