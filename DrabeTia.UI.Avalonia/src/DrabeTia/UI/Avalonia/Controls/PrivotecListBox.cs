/*
 * Extends ListBox with a follow mode, held in IfScrollToLastItem, in which every render scrolls
 * the last item into view. The wheel and key handlers share that flag. Moving up or paging up
 * clears it. Reaching the bottom by wheel or by selecting the last item sets it again and invokes
 * UnFreeze. Reaching the top by wheel, Up or PageUp invokes UpdateItems with a count before base
 * key handling runs.
 */
using System;
using System.Diagnostics.Contracts;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Input.Platform;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;

namespace DrabeTia.UI.Avalonia.Controls;

public class PrivotecListBox : ListBox
{
    /// <summary>
    /// Defaults to false, so a new list does not follow until EnableScrollToLast is called or the
    /// bottom is reached.
    /// </summary>
    public static readonly StyledProperty<bool> IfScrollToLastItemProperty =
        AvaloniaProperty.Register<PrivotecListBox, bool>(
            nameof(IfScrollToLastItem), defaultValue: false, defaultBindingMode: global::Avalonia.Data.BindingMode.OneWay);

    public PrivotecListBox()
    {
        // 适应滚动及视图变更
        ItemsPanel = new global::Avalonia.Controls.Templates.FuncTemplate<Panel>(() => new PrivotecVirtualizingStackPanel());
    }

    /// <summary>
    /// 切换数据事件时起暂停作用的事件
    /// </summary>
    public Action? Freeze { get; set; }

    /// <summary>
    /// 切换数据事件时起继续作用的事件
    /// </summary>
    public Action? UnFreeze { get; set; }

    /// <summary>
    /// 向上滚动时触发
    /// </summary>
    public Action<int>? UpdateItems { get; set; }

    /// <summary>
    /// 监控鼠标滚动状态
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void PrivotecListBoxPointerWheelChanged(object? sender, PointerWheelEventArgs e)
    {
        // Any wheel movement leaves follow mode first; only a downward turn that lands at the
        // bottom turns it back on.
        IfScrollToLastItem = false;
        if (sender is IScrollable scrollable && e.Delta.Y < 0)
        {
            // Allows one unit of slack: offset 90, viewport 10 and extent 100.5 give 100 >= 99.5,
            // which counts as the bottom. Offset.Length is the vector length, so a horizontal
            // offset also adds in.
            if ((scrollable.Offset.Length + scrollable.Viewport.Height) >= (scrollable.Extent.Height - 1))
            {
                IfScrollToLastItem = true;
                UnFreeze?.Invoke();
            }
        }
        else if (sender is IScrollable scrollable2 && e.Delta.Y > 0 && scrollable2.Offset.Length < 1)
        {
            // 更新数据
            UpdateItems?.Invoke(1);
        }
    }

    /// <summary>
    /// 是否滚动至最后一条记录
    /// </summary>
    public bool IfScrollToLastItem
    {
        get { return GetValue(IfScrollToLastItemProperty); }
        set { SetValue(IfScrollToLastItemProperty, value); }
    }

    /// <summary>
    /// 获取滑动事件
    /// </summary>
    /// <param name="e"></param>
    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        // Presenter is available only after the template is applied, so the wheel handler is
        // attached here, after base.
        base.OnApplyTemplate(e);
        Presenter.PointerWheelChanged += PrivotecListBoxPointerWheelChanged;
    }

    /// <summary>
    /// 监控上下键操作
    /// </summary>
    /// <param name="e"></param>
    protected override void OnKeyDown(KeyEventArgs e)
    {
        // 阻止默认的 Home/End 键行为
        if (e.Key == Key.Home || e.Key == Key.End)
        {
            // Returning without calling base drops the default jump to the first or last item, so
            // these keys change neither selection nor follow mode.
            return;
        }
        var presenter = Scroll;
        switch (e.Key)
        {
            // 仅在满屏后，上键生效
            case Key.PageUp:
                // Fires when less than one page remains above; the count is the viewport height
                // truncated, e.g. 12.7 gives 12.
                if (presenter.Offset.Length < presenter.Viewport.Height)
                {
                    // 更新数据
                    UpdateItems?.Invoke((int)presenter.Viewport.Height);
                }
                break;
            // 仅在向上滚动
            case Key.Up:
                if (presenter.Offset.Length < 1)
                {
                    // 更新数据
                    UpdateItems?.Invoke(1);
                }
                break;
        }
        // Base handling moves the selection, so the checks below read the state after that move.
        base.OnKeyDown(e);
        switch (e.Key)
        {
            // 使用上下键换页时，停止滚动至最下端
            case Key.PageUp:
                IfScrollToLastItem = false;
                break;
            // Up leaves follow mode only when the offset length equals the new SelectedIndex;
            // otherwise following continues.
            case Key.Up:
                // 向上移动时停止滚动至最下端
                if (IfScrollToLastItem && presenter.Offset.Length == SelectedIndex)
                {
                    IfScrollToLastItem = false;
                }
                break;
            // Follow mode resumes when the selection is on the last item, e.g. 50 items with index
            // 49; UnFreeze fires only on that change, not while already following.
            case Key.PageDown:
            case Key.Down:
                {
                    // 滚动至最下端
                    if (!IfScrollToLastItem && ItemCount == SelectedIndex+1)
                    {
                        IfScrollToLastItem = true;
                        UnFreeze?.Invoke();
                    }
                }
                break;
        }
    }

    /// <summary>
    /// 处理类似上下键和拉动事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void PresenterKeyDown(object? sender, KeyEventArgs e)
    {
        e.Handled = true;
        IfScrollToLastItem = false;
        var presenter = sender as IScrollable;
    }

    /// <summary>
    /// 渲染视图时触发
    /// </summary>
    /// <param name="context"></param>
    public override void Render(global::Avalonia.Media.DrawingContext context)
    {
        // The ItemCount guard keeps ScrollIntoView from getting index -1 on an empty list; the
        // scroll runs after the render pass, which may not invalidate the visual tree.
        if (IfScrollToLastItem)
        {
            global::Avalonia.Threading.Dispatcher.UIThread.Post(() => { if (ItemCount > 0) ScrollIntoView(ItemCount - 1); });
        }
        base.Render(context);
    }

    /// <summary>
    /// 进入滚动至最后模式
    /// </summary>
    public void EnableScrollToLast()
    {
        // Sets the flag even when the list is empty, so Render scrolls once items arrive; unlike
        // the wheel and key paths, it does not invoke UnFreeze.
        IfScrollToLastItem = true;
        if(ItemCount > 0)
        {
            ScrollIntoView(ItemCount - 1);
        }
    }

}
