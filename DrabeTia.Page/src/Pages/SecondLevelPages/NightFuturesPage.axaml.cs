/*
 * Shows three exchange tags in a wrap bar above the quote grid, with each tag's Tag bound to an
 * entry of the view model's NightFuturesBlocks. Clicks that bubble up from the tags reach one
 * handler on the bar. That handler passes the clicked Block to the bound command and reports the
 * click to PrivotecCbas.
 */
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

namespace DrabeTia.Page.Pages.SecondLevelPages;

/// <summary>
/// 期货品种页面
/// </summary>
public partial class NightFuturesPage : UserControl
{

    public NightFuturesPage()
    {
        InitializeComponent();

        //初始焦点
        BlockDataGrid?.SetTableFocus();

        //增加对更改合约菜单的点击逻辑
        ThridPrivotecBar.AddHandler(Button.ClickEvent, BlockTagClickHandler);

        // The command comes from the DataContext, so until that binding resolves the property is
        // null and clicks are only reported.
        this.Bind(BlockRequestBlockChangedProperty, new Binding("BlockRequestBlockChangedCommand"));
    }

    private void BlockTagClickHandler(object? sender, RoutedEventArgs args)
    {
        // A tag whose Tag binding has not yielded a Block, such as an index missing from the list,
        // is ignored.
        if (args.Source is PrivotecTag tag && tag.Tag is Block block)
        {
            //不关联data表格的焦点设置操作,已经切换到数据表格内的命令,可以直接执行新请求
            BlockRequestBlockChanged?.Execute(block);

            //回传cbas ，block.name
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new[] { "期货_期货夜盘." + block.name });
        }

    }
    /// <summary>
    /// 改变板块请求
    /// 其他页面无需此功能，此页面提供因为期货页面可能会缓存出所有的直接版块，实现快速切换功能
    /// </summary>
    public static readonly StyledProperty<ICommand?> BlockRequestBlockChangedProperty =
        AvaloniaProperty.Register<NightFuturesPage, ICommand?>(nameof(BlockRequestBlockChanged));
    public ICommand? BlockRequestBlockChanged
    {
        get => GetValue(BlockRequestBlockChangedProperty);
        set => SetValue(BlockRequestBlockChangedProperty, value);
    }

}
