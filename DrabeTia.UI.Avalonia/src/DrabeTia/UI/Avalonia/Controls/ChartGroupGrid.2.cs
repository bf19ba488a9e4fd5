/*
 * Forwards this grid's size changes and pointer input to a chart event service taken from
 * AvaloniaLocator, tagging each event with an identity made of the grid's cached hash code and an
 * event type. Bounds is bound one-way into SizeChangedProperty, so one static subscription sees
 * every instance's size change and raises BoundsChanged. Attaching to the visual tree calls
 * BindEvents and detaching calls ReleaseEvents. If no service is registered, the field stays null
 * and every forward is skipped.
 */
using System;
using System.Reactive.Subjects;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Styling;
using DrabeTia.UI.ChartEventManager;

namespace DrabeTia.UI.Avalonia.Controls
{
    public partial class ChartGroupGrid : Grid, IStyleable, IChartRoot
    {
        /// <summary>
        /// Holds a one-way copy of Bounds; it exists only so that its Changed stream reports
        /// resizes.
        /// </summary>
        public static readonly StyledProperty<Rect> SizeChangedProperty =
          AvaloniaProperty.Register<ChartGroupGrid, Rect>(nameof(SizeChangedProperty));

        /// <summary>
        /// Returning typeof(Grid) makes styles that target Grid apply to this control.
        /// </summary>
        Type IStyleable.StyleKey
        {
            get
            {
                return typeof(Grid);
            }
        }

        /// <summary>
        /// Resolved once per instance in the constructor; it may be null, hence the
        /// null-conditional calls.
        /// </summary>
        private readonly IChartEventNotify IChartEventNotify;
        /// <summary>
        /// Cached once so that every event from this grid carries the same identity.
        /// </summary>
        private readonly int hashCode;

        static ChartGroupGrid()
        {
            // Runs once for the type, so this single subscription receives SizeChangedProperty
            // changes from all instances.
            SizeChangedProperty.Changed.Subscribe(SizeChangedHandler);
        }

        /// <summary>
        /// Avalonia.Binding Bounds onec的原因，订阅控件大小改变。
        /// </summary>
        /// <param name="e"></param>
        private static void SizeChangedHandler(AvaloniaPropertyChangedEventArgs e)
        {
            if ((e.Sender as ChartGroupGrid) is ChartGroupGrid sen)
            {
                // Passes the property-change arguments, not the new Rect, as the event payload.
                sen.IChartEventNotify?.ExecuteEvent(new ChartEventIdentity(sen.hashCode, EnumChartEventType.BoundsChanged), e);
            }
        }

        public ChartGroupGrid()
        {
            DetachedFromVisualTree += ChartGroupGrid_DetachedFromVisualTree;
            AttachedToVisualTree += ChartGroupGrid_AttachedToVisualTree;
            IChartEventNotify = AvaloniaLocator.Current.GetService<IChartEventNotify>();
            // Captured after the service lookup and before the Bounds binding, so the identity is
            // set when the first BoundsChanged is raised.
            hashCode = GetHashCode();

            //监听控件大小改变
            this.Bind(SizeChangedProperty, new global::Avalonia.Data.Binding($"Bounds", global::Avalonia.Data.BindingMode.OneWay) { Source = this });
        }

        #region 鼠标事件,参考 https://github.com/AvaloniaUI/Avalonia/blob/2a2f2c9388fea0536a2e1aee9e62ae0fae0c9bbe/src/Avalonia.Controls/PanAndZoom/ZoomBorder.cs

        /// <summary>
        /// 鼠标移动事件
        /// </summary>
        private void ChartGroupGrid_PointerMoved(object sender, global::Avalonia.Input.PointerEventArgs e)
        {
            // Each pointer handler below only tags the raw Avalonia arguments with its own event
            // type and forwards them.
            IChartEventNotify?.ExecuteEvent(new ChartEventIdentity(hashCode, EnumChartEventType.PointerMoved), e);
        }

        /// <summary>
        /// 鼠标点击
        /// </summary>
        private void ChartGroupGrid_PointerPressed(object sender, global::Avalonia.Input.PointerPressedEventArgs e)
        {
            IChartEventNotify?.ExecuteEvent(new ChartEventIdentity(hashCode, EnumChartEventType.PointerPressed), e);
        }
        /// <summary>
        /// 鼠标释放
        /// </summary>
        private void ChartGroupGrid_PointerReleased(object sender, global::Avalonia.Input.PointerReleasedEventArgs e)
        {
            IChartEventNotify?.ExecuteEvent(new ChartEventIdentity(hashCode, EnumChartEventType.PointerReleased), e);
        }

        /// <summary>
        /// 鼠标离开
        /// </summary>
        private void ChartGroupGrid_PointerLeave(object sender, global::Avalonia.Input.PointerEventArgs e)
        {
            IChartEventNotify?.ExecuteEvent(new ChartEventIdentity(hashCode, EnumChartEventType.PointerLeave), e);
        }

        /// <summary>
        /// 鼠标进入
        /// </summary>
        private void ChartGroupGrid_PointerEnter(object sender, global::Avalonia.Input.PointerEventArgs e)
        {
            IChartEventNotify?.ExecuteEvent(new ChartEventIdentity(hashCode, EnumChartEventType.PointerEnter), e);
        }

        /// <summary>
        /// 鼠标滚轮
        /// </summary>
        private void ChartGroupGrid_PointerWheelChanged(object sender, global::Avalonia.Input.PointerWheelEventArgs e)
        {
            IChartEventNotify?.ExecuteEvent(new ChartEventIdentity(hashCode, EnumChartEventType.PointerWheelChanged), e);
        }

        /// <summary>
        /// 绑定第一次进入办桌面tree事件
        /// </summary>
        private void ChartGroupGrid_AttachedToVisualTree(object sender, VisualTreeAttachmentEventArgs e)
        {
            // Handlers are bound only while the grid is in the visual tree.
            BindEvents();
        }

        /// <summary>
        /// 离桌面tree后解绑事件
        /// </summary>
        private void ChartGroupGrid_DetachedFromVisualTree(object sender, VisualTreeAttachmentEventArgs e)
        {
            // Releasing on detach keeps a removed grid from forwarding events.
            ReleaseEvents();
        }

        #endregion
    }
}
