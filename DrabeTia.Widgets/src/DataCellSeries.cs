/*
 * Renders a quote cell's content from a SecurityGridCell: an add icon for button cells, or the
 * formatted value text, plus a marker icon or mark label for security-name cells. Render records
 * the marker's bounds in MarkRect, which the parent DataCellControl reads for hover hit testing.
 * New data comes in through the CellDataProperty setter. For a pushed latest-price update, the
 * setter compares the new number with the old one, asks the parent to flash, stores the data and
 * schedules a redraw. Sizes and positions all come from the parent's Bounds and this object's
 * Padding and FontSize.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using DrabeTia.Glue;
using DrabeTia.UI;
using System;
using System.Globalization;
using System.Reactive;

namespace DrabeTia.Widgets
{
    /// <summary>
    /// 单元格渲染
    /// </summary>
    internal class DataCellSeries : Avalonia.Visual
    {
        #region 成员
        /// <summary>
        /// 数据
        /// </summary>
        public static readonly DirectProperty<DataCellSeries, SecurityGridCell> CellDataProperty =
            AvaloniaProperty.RegisterDirect<DataCellSeries, SecurityGridCell>(nameof(CellDataProperty),
            CellDataPropertyGetter, CellDataPropertySetter);

        /// <summary>
        /// 数据
        /// </summary>
        public SecurityGridCell CellData { get; set; }

        /// <summary>
        /// 字体大小
        /// </summary>
        public double FontSize { get; set; }

        /// <summary>
        /// 空隙
        /// </summary>
        public Thickness Padding { get; set; }

        /// <summary>
        /// 对齐方式
        /// </summary>
        public TextAlignment TextAlignment { get; set; }

        /// <summary>
        /// MARK标记范围框
        /// </summary>
        public Rect MarkRect { get; set; }

        /// <summary>
        /// 父节点
        /// </summary>
        private readonly DataCellControl _parent = null;
        #endregion

        #region 构造
        public DataCellSeries(DataCellControl parent)
        {
            _parent = parent;
        }
        #endregion

        #region 渲染
        public override void Render(DrawingContext context)
        {
            // With no data, nothing is drawn, and MarkRect keeps its previous value.
            if (CellData is null) return;
            // Button cells draw only the add icon, with no value text, and they skip the MarkRect
            // reset below.
            if (CellData is ButtonGridCell)
            {
                DrawingAddButton(context);
            }
            else
            {
                // The hover box is reset on every render. For non-name cells it stays empty; name
                // cells replace it in DrawingSecurityMark.
                MarkRect = default;
                if (CellData is SecurityNameGridCell securityNameGridCell)
                {
                    //标记
                    double constraintWidth = _parent.Bounds.Width - this.Padding.Left - this.Padding.Right;
                    // The marker is drawn before the value text, so the text is painted on top of
                    // it where they overlap.
                    DrawingSecurityMark(context, securityNameGridCell, constraintWidth);
                }

                //文字
                var text = CellData.FieldValue ?? string.Empty;
                var @string = text.ToString();
                // The available width is the parent's width minus both paddings, with 100 used
                // when that is negative. For example, width 80 with paddings 50 and 40 gives -10,
                // so 100 is used. Height is capped at two FontSize lines, and longer text is cut
                // with an ellipsis.
                var ft = new FormattedText(@string, CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
               new Typeface(FontKeys.DefaultFamily),
               FontSize, CellData.Foreground)
                {
                    TextAlignment = TextAlignment,
                    MaxTextWidth = _parent.Bounds.Width - this.Padding.Left - this.Padding.Right < 0 ?
                                    100 : _parent.Bounds.Width - this.Padding.Left - this.Padding.Right,
                    MaxTextHeight = FontSize * 2,
                    Trimming = TextTrimming.CharacterEllipsis
                };

                // This centres the text vertically in the parent. For example, height 30 and text
                // height 16 give a top of 7.
                double topPoint = (_parent.Bounds.Height - ft.Height) / 2;
                var point = new Point(this.Padding.Left, topPoint);
                context.DrawText(ft, point);
            }
        }

        /// <summary>
        /// 渲染添加按钮
        /// </summary>
        /// <param name="context"></param>
        private void DrawingAddButton(DrawingContext context)
        {
            // A zero-thickness pen means only the geometry's fill, in the cell's Foreground brush,
            // shows.
            var pen = new Pen(Application.Current.FindResource(BrushKeys.C2) as Brush, 0, null, PenLineCap.Flat, PenLineJoin.Miter, 10);
            var add = Application.Current.FindResource("DrawingGroup.Self.Add") as StreamGeometry;
            var operate = new DrawingImage()
            {
                Drawing = new GeometryDrawing() { Geometry = add, Brush = CellData.Foreground, Pen = pen },
            };
            // The icon is drawn 16×16 at the left padding and centred vertically. For example,
            // height 30 gives y = 7.
            context.DrawImage(operate, new Rect(Padding.Left, (_parent.Bounds.Height - 16) / 2, 16, 16));
        }

        /// <summary>
        /// 渲染活动标动图标
        /// </summary>
        /// <param name="context"></param>
        /// <param name="constraintWidth"></param>
        private void DrawingSecurityMark(DrawingContext context, SecurityNameGridCell securityNameGridCell, double constraintWidth)
        {
            // markMargin is the pixel gap kept between the marker and the parent's right edge.
            int markMargin = 2;
            // With no mark text, the marker image goes at the right side, and its 16×16 box
            // becomes the hover area.
            if (string.IsNullOrEmpty(securityNameGridCell.Mark))
            {
                //如果不存在活动贴，那么Market图标需要在最右边
                var imageChange = Application.Current.FindResource("DrawingGroup.MarkerT") as DrawingImage;
                double offsetMarkX = this._parent.Bounds.Width - 13 - markMargin;
                double offsetMarkY = (this._parent.Bounds.Height - 16) / 2;
                var recttangle = new Rect(new Point(offsetMarkX, offsetMarkY), new Size(16, 16));
                MarkRect = recttangle;
                context.DrawImage(imageChange, recttangle);
            }
            else
            {
                var style = 12;
                // This colour is used when MarkColor names no resource or names one that is not a
                // SolidColorBrush.
                var backgrounBrush = SolidColorBrush.Parse("#00C6D1");
                if (Application.Current.TryFindResource(securityNameGridCell.MarkColor, out object bgBrush)
                    && bgBrush is SolidColorBrush)
                {
                    backgrounBrush = bgBrush as SolidColorBrush;
                }

                // The mark label is drawn at size 12 in the resolved colour, right-aligned within
                // the parent's width less the left padding and markMargin, with a 100 fallback
                // when that is negative.
                var formatText = new FormattedText(securityNameGridCell.Mark, CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
                    new Typeface(FontKeys.DefaultFamily), style, backgrounBrush)
                {
                    TextAlignment = TextAlignment.Right,
                    MaxTextWidth = this._parent.Bounds.Width - this.Padding.Left - markMargin < 0 ?
                                    100 : this._parent.Bounds.Width - this.Padding.Left - markMargin,
                    MaxTextHeight = FontSize * 2,
                    Trimming = TextTrimming.CharacterEllipsis
                };

                var formatText1 = formatText;
                double offsetX = _parent.Bounds.Width - formatText1.Width - markMargin;
                double offsetY = (_parent.Bounds.Height - formatText1.Height) / 2;

                // The hover box is the label's measured size, placed against the parent's right
                // edge less markMargin and centred vertically.
                MarkRect = new Rect(new Point(offsetX, offsetY), new Size(formatText1.Width, formatText1.Height));

                var point = new Point(this.Padding.Left, offsetY);
                context.DrawText(formatText1, point);
            }
        }
        #endregion

        #region 委托
        /// <summary>
        /// 数据
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        private static SecurityGridCell CellDataPropertyGetter(DataCellSeries control) => control.CellData;

        /// <summary>
        /// 数据
        /// </summary>
        /// <param name="control"></param>
        /// <param name="value"></param>
        private static void CellDataPropertySetter(DataCellSeries control, SecurityGridCell value)
        {
            try
            {
                // Null data or data equal to the current value is ignored: there is no flash and
                // no redraw.
                if (value is null || value.Equals(control.CellData))
                {
                    return;
                }

                // A flash happens only for a pushed update of the latest field when an earlier
                // value exists. This must run before CellData is replaced, because it reads the
                // old value.
                if (value.IsPushed && !control.IsNull() && !control.CellData.IsNull() && !control.CellData.FieldValue.IsNull() && value.FieldInfo.Equals(QuoteFields.latest))
                {
                    double newLatest = 0;
                    double oldLatest = 0;
                    // If either value is not numeric, there is no flash, but the new data is still
                    // stored below.
                    if (double.TryParse(value.FieldValue.ToString(), out newLatest) && double.TryParse(control.CellData.FieldValue.ToString(), out oldLatest))
                    {
                        // The 0.00001 tolerance ignores tiny changes. For example, from 10.00 to
                        // 10.000005 there is no flash, while 10.00 to 10.01 raises.
                        if (newLatest > oldLatest + 0.00001)
                        {
                            control._parent.RaiseAnimation();
                        }
                        else if (newLatest < oldLatest - 0.00001)
                        {
                            control._parent.FallAnimation();
                        }
                    }
                }
                control.CellData = value;
                // The redraw goes through BeginInvoke, not a direct InvalidateVisual call.
                BeginInvoke(control.InvalidateVisual);
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed. If it is thrown before the assignment,
                // the old data stays.
                Logger.Error($"SecurityGridSeries.{nameof(CellDataPropertySetter)} 发生错误: {ex.Message}", true);
            }
        }

        private static void BeginInvoke(Action action)
        {
            if (!Avalonia.Threading.Dispatcher.UIThread.CheckAccess())
            {
                Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(action, Avalonia.Threading.DispatcherPriority.Loaded);
            }
            else
            {
                action?.Invoke();
            }
        }
        #endregion
    }
}
