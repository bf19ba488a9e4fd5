/*
 * Forwards this panel's size changes and pointer events to the shared ChartEventNotifyController,
 * each tagged with a ChartEventIdentity built from the panel's cached hash code and an event type.
 * Size changes arrive through a one-way binding from Bounds to SizeChangedProperty, whose
 * class-wide Changed stream is handled statically. Pointer events use instance handlers that are
 * added when the panel is attached to a visual tree and removed when it is detached. Every forward
 * uses a null-conditional call, so when GetInstance returns null the event is dropped.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using System;
using Avalonia.Input;
using DrabeTia.UI.ChartEventManager;
using DrabeTia.Util;

namespace DrabeTia.UI.Avalonia.Controls
{
    /// <summary>
    /// 图表根面板
    /// </summary>
    public class ChartGroupGrid : Grid, IChartRoot
    {
        #region [+] SizeChangedProperty
        /// <summary>
        /// 大小变化属性
        /// </summary>
        public static readonly StyledProperty<Rect> SizeChangedProperty =
            AvaloniaProperty.Register<ChartGroupGrid, Rect>(nameof(SizeChangedProperty));
        #endregion
        /// <summary>
        /// The Changed stream covers every ChartGroupGrid, so one subscription in the static
        /// constructor serves all instances, and the handler filters by sender.
        /// </summary>
        static ChartGroupGrid()
        {
            SizeChangedProperty.Changed.Subscribe(SizeChangedHandler);
        }
        /// <summary>
        /// 重写基类的值
        /// </summary>
        protected override Type StyleKeyOverride => typeof(Grid);

        public ChartGroupGrid()
        {
            // Pointer handlers are tied to visual-tree membership: they are added on attach and
            // removed on detach, so a panel outside a tree sends no pointer events.
            this.DetachedFromVisualTree += this.ChartGroupGrid_DetachedFromVisualTree;
            this.AttachedToVisualTree += this.ChartGroupGrid_AttachedToVisualTree;
            // Captured once here so every event from this instance carries the same key in its
            // ChartEventIdentity.
            this.hashCode = this.GetHashCode();
            // Each Bounds change writes into SizeChangedProperty, which fires the static Changed
            // handler, and e then carries the old and new Rect.
            this.Bind(SizeChangedProperty, new Binding()
            {
                Path = nameof(Bounds),
                Source = this,
                Mode = BindingMode.OneWay
            });
        }
        #region [+] SizeChangedHandler
        private static void SizeChangedHandler(AvaloniaPropertyChangedEventArgs e)
        {
            // The pattern match skips senders of other types, and the raw change args are passed
            // on with the BoundsChanged identity.
            if (e.Sender is ChartGroupGrid chart)
            {
                Singleton<ChartEventNotifyController>.GetInstance()?
                   .ExecuteEvent(new ChartEventIdentity(chart.hashCode, EnumChartEventType.BoundsChanged), e);
            }
        }
        #endregion
        #region [+] BindEvents() 绑定相应的事件
        private void BindEvents()
        {
            // Pointer exit is routed to the PointerLeave handler and enter to PointerEnter, and
            // each handler sends its own EnumChartEventType.
            this.PointerWheelChanged += this.ChartGroupGrid_PointerWheelChanged;
            this.PointerEntered += this.ChartGroupGrid_PointerEnter;
            this.PointerExited += this.ChartGroupGrid_PointerLeave;
            this.PointerReleased += this.ChartGroupGrid_PointerReleased;
            this.PointerPressed += this.ChartGroupGrid_PointerPressed;
            this.PointerMoved += this.ChartGroupGrid_PointerMoved;
        }

        private void ChartGroupGrid_PointerMoved(object? sender, PointerEventArgs e)
        {
            Singleton<ChartEventNotifyController>.GetInstance()?
                .ExecuteEvent(new ChartEventIdentity(this.hashCode, EnumChartEventType.PointerMoved), e);
        }
        #endregion
        #region [+] ReleaseEvent()释放相应的Event
        private void ReleaseEvents()
        {
            // Removes exactly the six handlers BindEvents added, so a re-attach after a detach
            // adds each handler once.
            this.PointerWheelChanged -= this.ChartGroupGrid_PointerWheelChanged;
            this.PointerEntered -= this.ChartGroupGrid_PointerEnter;
            this.PointerExited -= this.ChartGroupGrid_PointerLeave;
            this.PointerReleased -= this.ChartGroupGrid_PointerReleased;
            this.PointerPressed -= this.ChartGroupGrid_PointerPressed;
            this.PointerMoved -= this.ChartGroupGrid_PointerMoved;
        }
        #endregion

        #region [+] IChartRoot
        /// <summary>
        /// 对应的hash值
        /// </summary>
        private readonly int hashCode;
        #endregion
        #region  指针处理相关事件

        /// <summary>
        /// The press, release, exit, enter and wheel handlers follow the move handler's shape: the
        /// same hash key, a different event type, and the original args passed on unchanged.
        /// </summary>
        private void ChartGroupGrid_PointerPressed(object? sender, PointerPressedEventArgs e)
        {
            Singleton<ChartEventNotifyController>.GetInstance()?
                .ExecuteEvent(new ChartEventIdentity(this.hashCode, EnumChartEventType.PointerPressed), e);
        }

        private void ChartGroupGrid_PointerReleased(object? sender, PointerReleasedEventArgs e)
        {
            Singleton<ChartEventNotifyController>.GetInstance()?
                .ExecuteEvent(new ChartEventIdentity(this.hashCode, EnumChartEventType.PointerReleased), e);
        }

        private void ChartGroupGrid_PointerLeave(object? sender, PointerEventArgs e)
        {
            Singleton<ChartEventNotifyController>.GetInstance()?
                .ExecuteEvent(new ChartEventIdentity(this.hashCode, EnumChartEventType.PointerExited), e);
        }

        private void ChartGroupGrid_PointerEnter(object? sender, PointerEventArgs e)
        {
            Singleton<ChartEventNotifyController>.GetInstance()?
                .ExecuteEvent(new ChartEventIdentity(this.hashCode, EnumChartEventType.PointerEntered), e);
        }

        private void ChartGroupGrid_PointerWheelChanged(object? sender, PointerWheelEventArgs e)
        {
            Singleton<ChartEventNotifyController>.GetInstance()?
                .ExecuteEvent(new ChartEventIdentity(this.hashCode, EnumChartEventType.PointerWheelChanged), e);
        }
        #endregion

        /// <summary>
        /// Runs on each attach, including a re-attach after a detach, and pairs with ReleaseEvents
        /// in the detach handler.
        /// </summary>
        private void ChartGroupGrid_AttachedToVisualTree(object? sender, VisualTreeAttachmentEventArgs e)
        {
            this.BindEvents();
        }

        private void ChartGroupGrid_DetachedFromVisualTree(object? sender, VisualTreeAttachmentEventArgs e)
        {
            this.ReleaseEvents();
        }


    }
}
