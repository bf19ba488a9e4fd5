/*
 * Draws one grid cell onto an Avalonia visual owned by a DataCellControl. Button cells get a 16×16
 * add icon. Other cells get their field value as vertically centered text, and security-name cells
 * also get a right-hand mark whose width is taken out of the text's room. Text that does not fit
 * is cut to the longest prefix that still fits with "..." appended, measured by hit-testing
 * FormattedText. New data arrives through the CellData direct property setter, which compares a
 * pushed latest price with the old one to trigger a rise or fall animation, then stores the cell
 * and schedules a redraw.
 */
using Avalonia;
using Avalonia.Animation;
using Avalonia.Media;
using Avalonia.Threading;
using Privotec.Core;
using Privotec.Core.DataModel;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using System;
using System.Linq;
using DrabeTia.Glue;
using DrabeTia.UI;
using DrabeTia.Util;
using Avalonia.Controls;

namespace DrabeTia.Widgets
{
    internal class DataCellSeries : Avalonia.Visual
    {
        private readonly DataCellControl _parent;
        /// <summary>
        /// Reused across Render calls for the value text and created on the first text render.
        /// </summary>
        private FormattedText _formattedText;

        /// <summary>
        /// Assigning through this property runs CellDataPropertySetter, while assigning the
        /// CellData auto-property directly skips the price comparison and the redraw.
        /// </summary>
        public static readonly DirectProperty<DataCellSeries, SecurityGridCell> CellDataProperty =
            AvaloniaProperty.RegisterDirect<DataCellSeries, SecurityGridCell>("CellDataProperty",
                CellDataPropertyGetter, CellDataPropertySetter);

        public SecurityGridCell CellData { get; set; }

        public double FontSize { get; set; }

        /// <summary>
        /// 文本与边框的间距
        /// </summary>
        public Thickness Padding { get; set; }

        /// <summary>
        /// 单元格内文本的排列方式
        /// </summary>
        public TextAlignment TextAlignment { get; set; }

        /// <summary>
        /// Area taken by the security mark in the current render, which Render subtracts from the
        /// room left for the value text.
        /// </summary>
        public Avalonia.Rect MarkRect { get; set; }

        public DataCellSeries(DataCellControl parent)
        {
            _parent = parent;
        }

        public override void Render(DrawingContext context)
        {
            // Nothing is drawn without data, or for a cell without FieldInfo unless it is a button
            // cell, which needs no field.
            if (CellData == null || CellData.FieldInfo == null && !(CellData is ButtonGridCell))
            {
                return;
            }

            if (CellData is ButtonGridCell)
            {
                DrawingAddButton(context);
                return;
            }

            #region 文本

            if (_formattedText == null)
            {
                _formattedText = new FormattedText();
            }

            // Reset so that a mark from an earlier render does not shrink this cell's text.
            MarkRect = new Avalonia.Rect();
            // Room inside the padding, e.g. a width of 100 with padding 4 on each side gives 92.
            double constraintWidth = _parent.Bounds.Width - Padding.Left - Padding.Right;
            //标的物
            if (CellData is SecurityNameGridCell securityNameGridCell)
            {
                // Drawn first so MarkRect is already set when the value text width is worked out
                // below.
                DrawingSecurityMark(context, securityNameGridCell, constraintWidth);
            }

            string text = (CellData.FieldValue ?? string.Empty).ToString();
            _formattedText.Text = text;
            _formattedText.FontSize = FontSize;
            _formattedText.Typeface =
                new Typeface(FontKeys.DefaultFamily);
            _formattedText.TextAlignment = TextAlignment;
            // A height limit equal to the font size keeps the text to a single line.
            _formattedText.Constraint = new Size(constraintWidth, FontSize);

            //设置垂直居中
            double centerY = (_parent.Bounds.Height - _formattedText.Bounds.Height) / 2;
            // centerY splits the spare height equally: a cell height of 30 and a text height of 16
            // put the text at y 7.
            Avalonia.Point spTextAlign = new Avalonia.Point(Padding.Left, centerY);

            //自定义文本省略
            double finalWidth = constraintWidth - MarkRect.Width;
            // Width left after the mark, e.g. 92 minus a 20-wide mark leaves 72 for the value plus
            // any ellipsis.
            int ivtIndex = GetVisibleLength(finalWidth, text);
            if (ivtIndex < text.Length)
            {
                _formattedText.Text = text.Substring(0, ivtIndex) + "...";
            }

            context.DrawText(CellData.Foreground, spTextAlign, _formattedText);

            #endregion
        }

        /// <summary>
        /// Fills the DrawingGroup.Self.Add geometry with the cell foreground and a zero-width C2
        /// pen, then draws it at 16×16 at the left padding, centered vertically.
        /// </summary>
        private void DrawingAddButton(DrawingContext context)
        {
            var pen = new Pen(Application.Current.FindResource(BrushKeys.C2) as Brush, 0);
            var streamGeometry = Application.Current.FindResource("DrawingGroup.Self.Add") as StreamGeometry;
            DrawingImage image = new DrawingImage()
            {
                Drawing = new GeometryDrawing()
                {
                    Geometry = streamGeometry,
                    Brush = CellData.Foreground,
                    Pen = pen
                }
            };

            context.DrawImage(image, new Avalonia.Rect(Padding.Left, (_parent.Bounds.Height - 16) / 2, 16, 16));
        }

        /// <summary>
        /// 绘制标的物标识
        /// </summary>
        /// <param name="context"></param>
        /// <param name="securityNameGridCell"></param>
        /// <param name="constraintWidth"></param>
        private void DrawingSecurityMark(DrawingContext context, SecurityNameGridCell securityNameGridCell, double constraintWidth)
        {
            int markRightPadding = 2;
            // Without a mark string, the MarkerT image is drawn at 16×16 near the right edge, and
            // that rect becomes MarkRect.
            if (string.IsNullOrEmpty(securityNameGridCell.Mark))
            {
                //绘制默认标志
                var drawingImage = Application.Current.FindResource("DrawingGroup.MarkerT") as DrawingImage;
                var spDefaultMark = new Avalonia.Point(this._parent.Bounds.Width - 13 - markRightPadding, (this._parent.Bounds.Height - 16) / 2);
                MarkRect = new Avalonia.Rect(spDefaultMark, new Avalonia.Size(16, 16));
                context.DrawImage(drawingImage, MarkRect);
                return;
            }
            //其他标识
            int markFontSize = 12;
            // Ellipsis width at the cell font size, kept back so the mark cannot take all of the
            // value text's room.
            double minEllipsisWidth = GetMinEllipsisWidth();
            FormattedText markText = new FormattedText();
            markText.Text = securityNameGridCell.Mark;
            markText.FontSize = markFontSize;
            markText.Typeface = new Typeface(FontKeys.DefaultFamily);
            markText.TextAlignment = TextAlignment.Right;
            // Right alignment within a constraint that starts at the left padding pushes the mark
            // against the right edge when it is drawn at Padding.Left.
            markText.Constraint = new Size(this._parent.Bounds.Width - Padding.Left - markRightPadding, markFontSize);
            //获取颜色 默认TextColor-C5
            IBrush textColor = SolidColorBrush.Parse("#00C6D1");
            if (Application.Current.TryFindResource(securityNameGridCell.MarkColor, out object result) &&
                result is SolidColorBrush)
            {
                textColor = result as SolidColorBrush;
            }
            double finalWidth = constraintWidth - minEllipsisWidth;
            int ivtMarkIndex = GetVisibleLength(finalWidth, securityNameGridCell.Mark, markFontSize);
            if (ivtMarkIndex < securityNameGridCell.Mark.Length)
            {
                markText.Text = securityNameGridCell.Mark.Substring(0, ivtMarkIndex) + "...";
            }

            // MarkRect is built from the measured mark bounds against the right edge, so Render
            // can subtract its width.
            double x = _parent.Bounds.Width - markText.Bounds.Width - markRightPadding;
            double y = (_parent.Bounds.Height - markText.Bounds.Height) / 2;

            Avalonia.Point sp = new Avalonia.Point(x, y);
            MarkRect = new Avalonia.Rect(sp, new Avalonia.Size(markText.Bounds.Width, markText.Bounds.Height));
            Avalonia.Point spTextAlign = new Avalonia.Point(Padding.Left, y);

            context.DrawText(textColor, spTextAlign, markText);
        }

        /// <summary>
        /// Width of "..." at the cell font size, found by hit-testing its three characters, or 0
        /// when no rectangle comes back.
        /// </summary>
        private double GetMinEllipsisWidth()
        {
            return new FormattedText()
            {
                Text = "...",
                FontSize = FontSize,
                Typeface = new Typeface(FontKeys.DefaultFamily)
            }.HitTestTextRange(0, 3)?.FirstOrDefault()?.Width ?? 0;
        }

        private int GetVisibleLength(double allowMaxWidth, string text)
        {
            return GetVisibleLength(allowMaxWidth, text, FontSize);
        }

        /// <summary>
        /// Returns how many leading characters to keep. This is the full length when the whole text
        /// fits. Otherwise it is the largest i whose first i characters plus "..." fit, and the
        /// search stops at the first i that fails. It returns 0 when there is no room. For example,
        /// if "12..." fits but "123..." does not, the result is 2.
        /// </summary>
        private int GetVisibleLength(double allowMaxWidth, string text, double fontSize)
        {
            if (allowMaxWidth <= 0) return 0;
            FormattedText formattedText = new FormattedText();
            formattedText.Text = text;
            formattedText.FontSize = fontSize;
            formattedText.Typeface = new Typeface(FontKeys.DefaultFamily);
            // The first hit-test rectangle's width is taken as the width of the whole string.
            var textWidth = formattedText.HitTestTextRange(0, text.Length).FirstOrDefault().Width;
            if (allowMaxWidth < textWidth)
            {
                var remainder = 0;
                for (int i = 0; i < text.Length; i++)
                {
                    formattedText.Text = text.Substring(0, i) + "...";
                    if (formattedText.HitTestTextRange(0, formattedText.Text.Length).FirstOrDefault().Width <=
                        allowMaxWidth)
                    {
                        remainder = i;
                    }
                    else
                    {
                        break;
                    }
                }

                return remainder;
            }
            else
            {
                return text.Length;
            }
        }

        private static SecurityGridCell CellDataPropertyGetter(DataCellSeries control)
        {
            return control.CellData;
        }

        private static void CellDataPropertySetter(DataCellSeries control, SecurityGridCell value)
        {
            try
            {
                // Null values and values equal to the current cell are ignored, with no animation
                // or redraw.
                if (value == null || value.Equals(control.CellData)) return;

                #region 播报动画

                //当前状态点位推送 && 存在历史数据 && 推送最新价格
                if (value.IsPushed && !control.IsNull() && !control.CellData.IsNull() && !control.CellData.FieldValue.IsNull() &&
                    value.FieldInfo.Equals(QuoteFields.latest))
                {
                    //判断当前价格是否与历史数据相同
                    double lastLatest = default;
                    double curLatest = default;
                    // This runs only for a pushed update of the latest-price field when an old
                    // value exists. The new value goes into lastLatest and the old one into
                    // curLatest. If either fails to parse, no animation runs.
                    if (double.TryParse(value.FieldValue.ToString(), out lastLatest) &&
                        double.TryParse(control.CellData.FieldValue.ToString(), out curLatest))
                    {
                        //上涨
                        if (lastLatest > (curLatest + 0.00001))
                        {
                            // A new price above the old one by more than 0.00001, e.g. 10.5 after
                            // 10.4, starts the rise animation. A change within that tolerance
                            // starts neither animation.
                            control._parent.CallRaiseAnimation();
                        }
                        //下跌
                        else if (lastLatest < (curLatest - 0.00001))
                        {
                            control._parent.CallFallAnimation();
                        }
                    }
                }
                #endregion

                // Stored only after the comparison, which needs the old value.
                control.CellData = value;

                // The redraw is routed through BeginInvoke because the setter may run off the UI
                // thread.
                BeginInvoke(control.InvalidateVisual);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, and if one is thrown before the assignment,
                // the old cell stays in place.
                Logger.Error($"{nameof(SecurityGridSeries)}.{nameof(CellDataPropertySetter)} 发生错误: {ex.Message}", true);
            }
        }

        /// <summary>
        /// Runs the action at once on the UI thread; from any other thread it is queued on the UI
        /// dispatcher at Loaded priority without waiting.
        /// </summary>
        private static void BeginInvoke(Action action)
        {
            if (!Dispatcher.UIThread.CheckAccess())
            {
                Dispatcher.UIThread.InvokeAsync(action, DispatcherPriority.Loaded);
            }
            else
            {
                action?.Invoke();
            }
        }
    }
}
