/*
 * Draws one quote-grid cell by hosting a DataCellSeries child and turning pointer input and price
 * changes into actions on it. The child renders the cell and records the marker's hit box in
 * MarkRect; pointer moves here test against that box and call the hover handlers that the owner
 * assigns. Presses run the action of a button cell. When the child's data setter sees a pushed
 * latest-price rise or fall, it calls RaiseAnimation or FallAnimation to flash this border's
 * background.
 */
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Media;
using Avalonia.Styling;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using DrabeTia.Glue;
using DrabeTia.UI;
using System;

namespace DrabeTia.Widgets
{
    /// <summary>
    /// 单元格渲染的控件
    /// </summary>
    internal class DataCellControl : Border
    {
        #region 成员

        /// <summary>
        /// 活动心情列hover
        /// </summary>
        public Action<object, Security> MarkPointerEnterHandler;

        /// <summary>
        /// 活动心情列hover
        /// </summary>
        public Action MarkPointerLeaveHandler;

        /// <summary>
        /// 上涨动画
        /// </summary>
        private Animation _raiseAnimation = null;

        /// <summary>
        /// 下跌动画
        /// </summary>
        private Animation _fallAnimation = null;

        /// <summary>
        /// 动画时长
        /// </summary>
        readonly double _duration = 1;

        /// <summary>
        /// 单元格渲染
        /// </summary>
        public DataCellSeries DataCell = null;
        #endregion

        #region 构造
        public DataCellControl()
        {
            // The renderer gets this control as its parent so it can size and centre its drawing
            // from this border's Bounds; adding it as a visual and a logical child puts it inside
            // this border.
            DataCell = new DataCellSeries(this);
            VisualChildren.Add(DataCell);
            LogicalChildren.Add(DataCell);

            // A non-null background makes the whole cell respond to hit testing, so pointer events
            // fire over empty space too; the flash animations also set this same Background
            // property.
            Background = Brushes.Transparent;

            PointerPressed += DataCellControl_PointerPressed;
            PointerMoved += DataCellControl_PointerMoved;
            PointerExited += DataCellControl_PointerLeave;
        }

        #endregion

        #region event
        /// <summary>
        /// 按钮列鼠标按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataCellControl_PointerPressed(object? sender, Avalonia.Input.PointerPressedEventArgs e)
        {
            // Only button cells react to a press, and their Action runs on every press with no
            // check of which mouse button was used.
            if (DataCell.CellData is ButtonGridCell policyPlusLabelGridCell)
            {
                policyPlusLabelGridCell.Action?.Invoke();
            }
        }

        /// <summary>
        /// 活动心情列hover
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataCellControl_PointerMoved(object? sender, Avalonia.Input.PointerEventArgs e)
        {
            if (DataCell.CellData is SecurityNameGridCell securityNameGridCell)
            {
                var eventData = e.GetPosition(this);
                // MarkRect comes from the child's last render, in this control's coordinates. The
                // comparisons are strict, so a point on an edge counts as outside. A zero-size
                // MarkRect left by a render that drew no marker never matches, so the leave
                // handler runs instead.
                if (DataCell.MarkRect.Left < eventData.X
                    && eventData.X < DataCell.MarkRect.Right
                    && DataCell.MarkRect.Top < eventData.Y
                    && eventData.Y < DataCell.MarkRect.Bottom)
                {
                    // This fires on every move inside the box, not once on entry, so the handler
                    // can be called many times in a row.
                    MarkPointerEnterHandler?.Invoke(this, securityNameGridCell.Security);
                }
                else
                {
                    MarkPointerLeaveHandler?.Invoke();
                }
            }
        }

        /// <summary>
        /// 活动心情列hover离开
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataCellControl_PointerLeave(object? sender, Avalonia.Input.PointerEventArgs e)
        {
            // Leaving always reports a leave, whatever the cell type, so the owner can close
            // anything opened by the enter handler.
            MarkPointerLeaveHandler?.Invoke();
        }

        /// <summary>
        /// 上涨动画
        /// </summary>
        public void RaiseAnimation()
        {
            // The animation is built on first use and then reused. If the Red3 resource is missing
            // or is not a SolidColorBrush, the method returns without a flash and tries again on
            // the next call.
            if (_raiseAnimation is null)
            {
                if (!Application.Current.TryFindResource(BrushKeys.Red3, out object brush)
                    || brush is not SolidColorBrush)
                    return;

                SolidColorBrush sb = brush as SolidColorBrush;
                // Both key frames set the same brush, so the colour holds steady for the whole
                // _duration (1 second) instead of fading.
                var keyFrameStart = new KeyFrame()
                {
                    Cue = new Cue(0),
                    Setters =
                    {
                        new Setter() { Property = BackgroundProperty, Value =  sb },
                    }
                };

                var keyFrameEnd = new KeyFrame()
                {
                    Cue = new Cue(1),
                    Setters =
                    {
                        new Setter() { Property = BackgroundProperty, Value = sb },
                    }
                };

                _raiseAnimation = new Animation
                {
                    Duration = TimeSpan.FromSeconds(_duration),
                    Children = { keyFrameStart, keyFrameEnd }
                };
            }

            // The returned task is not awaited, so the caller (the data setter) goes on at once
            // while the flash runs.
            _raiseAnimation.RunAsync(this);
        }

        /// <summary>
        /// 下跌动画
        /// </summary>
        public void FallAnimation()
        {
            // This mirrors RaiseAnimation but uses the Green3 brush for a fall.
            if (_fallAnimation is null)
            {
                if (!Application.Current.TryFindResource(BrushKeys.Green3, out object brush)
                    || brush is not SolidColorBrush)
                    return;

                SolidColorBrush sb = brush as SolidColorBrush;
                var keyFrameStart = new KeyFrame()
                {
                    Cue = new Cue(0),
                    Setters =
                    {
                        new Setter() { Property = BackgroundProperty, Value =  sb }
                    }
                };

                var keyFrameEnd = new KeyFrame()
                {
                    Cue = new Cue(1),
                    Setters =
                    {
                        new Setter() { Property = BackgroundProperty, Value = sb },
                    }
                };

                _fallAnimation = new Animation
                {
                    Duration = TimeSpan.FromSeconds(_duration),
                    Children = { keyFrameStart, keyFrameEnd }
                };
            }

            _fallAnimation.RunAsync(this);
        }
        #endregion
    }
}
