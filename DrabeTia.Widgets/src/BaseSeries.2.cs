/*
 * Base types for lightweight visuals that a panel stacks to draw its content: each series keeps
 * the owning visual, sizes its drawing from that visual's Bounds, and redraws through
 * BeginInvoke(InvalidateVisual). The generic layer adds an item list, a Plot step that stores data
 * together with a row height, and a measured automatic row height. The background series fills one
 * full-width rectangle for a given row index.
 */
using System;
using Avalonia;
using Avalonia.Media;
using Avalonia.Threading;

namespace DrabeTia.Widgets
{
    /// <summary>
    /// 视感基类
    /// 直接负责从集合中取数据
    /// 由并且 DrawingContext 负责绘制
    /// </summary>
    public abstract class BaseSeries : Visual
    {
        /// <summary>
        /// 父类，集合控件类
        /// </summary>
        protected readonly Visual _parent;
        /// <summary>
        /// The owning visual is kept so series can size what they draw from its Bounds rather than
        /// their own.
        /// </summary>
        protected BaseSeries(Visual visual)
        {
            _parent = visual;
        }

        /// <summary>
        /// 清空
        /// </summary>
        public abstract void Clear();
        /// <summary>
        /// Used to request redraws; on the UI thread the action is queued at Loaded priority, so it
        /// runs after the current caller returns rather than inline.
        /// </summary>
        protected void BeginInvoke(Action action)
        {
            if (Dispatcher.UIThread.CheckAccess())
            {
                Dispatcher.UIThread.InvokeAsync(action, DispatcherPriority.Loaded);
            }
            else
            {
                action?.Invoke();
            }
        }
    }

    /// <summary>
    /// 集合类型视感基类
    /// </summary>
    public abstract class BaseItemSeries<T> : BaseSeries
    {
        /// <summary>
        /// 显示数据
        /// </summary>
        public abstract System.Collections.Generic.IList<T> Items { get; protected set; }
        protected BaseItemSeries(Visual visual) : base(visual)
        {
        }

        /// <summary>
        /// 画图
        /// </summary>
        /// <param name="data"></param>
        /// <param name="itemHeight"></param>
        public abstract void Plot(System.Collections.Generic.IList<T> data, double itemHeight);

        /// <summary>
        /// 当前最佳行高
        /// </summary>
        /// <returns></returns>
        public abstract double GetAutoItemHeight();
    }

    /// <summary>
    /// 表格项的背景视感
    /// </summary>
    internal class TableItemBackgroundSeries : BaseSeries
    {
        /// <summary>
        /// Row rectangle to fill; the empty rectangle set by Clear draws nothing visible.
        /// </summary>
        private Rect _rect;
        private readonly IBrush _brush;

        public TableItemBackgroundSeries(Visual panel, IBrush brush) : base(panel)
        {
            _brush = brush;
        }

        /// <inheritdoc />
        public override void Render(DrawingContext context)
        {
            context.FillRectangle(_brush, _rect);
        }

        /// <summary>
        /// 画图
        /// </summary>
        /// <param name="index"></param>
        /// <param name="height"></param>
        public void Plot(int index,double height)
        {
            // Row index times height gives the top edge: index 3 at height 20 fills from y 60 to
            // 80 across the parent's full width.
            _rect = new Rect(0, height * index, _parent.Bounds.Width, height );
            BeginInvoke(InvalidateVisual);
        }

        /// <inheritdoc />
        public override void Clear()
        {
            _rect = new Rect(0,0,0,0);
            BeginInvoke(InvalidateVisual);
        }
    }
}
