/*
 * Draws a list of trade records as text rows, one per item, in columns for time, price, volume or
 * amount with a direction icon, and optionally a trade count. Plot stores the list and row height
 * and requests a redraw; Render then lays row i at i times that height, sizing columns from the
 * parent's current width. One shared FormattedText is reconfigured for every cell, so text,
 * alignment and constraint are set before each draw. Column fractions sum to the full width: 0.18,
 * 0.25, 0.32 and 0.25 with the count column, 0.3, 0.3 and 0.4 without.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using DrabeTia.Glue;
using DrabeTia.UI;


namespace DrabeTia.Widgets
{
    /// <summary>
    /// 数据显示系列
    /// </summary>
    internal class TradeItemSeries : BaseItemSeries<QuoteTradingHistoryData>
    {
        /// <summary>
        /// Reused for every measurement and cell; it holds whatever the last caller left in it.
        /// </summary>
        private readonly FormattedText _formattedText;
        /// <summary>
        /// Row height from the last Plot, used to place and centre every row.
        /// </summary>
        private double _itemHeight;
        /// <summary>
        /// 字体大小
        /// </summary>
        public double FontSize { get; set; } = 14;

        /// <summary>
        /// 是否显示成交金额（否则显示成交数量）
        /// </summary>
        public bool IsDisplayAmount { get; set; }

        /// <summary>
        /// 显示数据
        /// </summary>
        public override IList<QuoteTradingHistoryData> Items { get; protected set; }
        public TradeItemSeries(Visual visual) : base(visual)
        {
            _formattedText = new FormattedText();
        }

        /// <inheritdoc />
        public override void Clear()
        {
        }

        /// <inheritdoc />
        public override double GetAutoItemHeight()
        {
            // The height comes from laying out whatever text the shared object last held, at the
            // current font size and default typeface.
            _formattedText.FontSize = FontSize;
            _formattedText.Typeface = new Typeface(FontKeys.DefaultFamily,FontStyle.Normal,FontWeight.Normal);
            return _formattedText.Bounds.Height;
        }

        /// <summary>
        /// 画图
        /// </summary>
        /// <param name="data"></param>
        /// <param name="itemHeight"></param>
        public override void Plot(IList<QuoteTradingHistoryData> data, double itemHeight)
        {
            Items = data;
            _itemHeight = itemHeight;

            BeginInvoke(InvalidateVisual);
        }

        /// <inheritdoc />
        public override void Render(DrawingContext context)
        {
            if (Items == null || Items.Count == 0)
            {
                return;
            }
            _formattedText.FontSize = FontSize;
            _formattedText.Typeface = new Typeface(FontKeys.DefaultFamily, FontStyle.Normal, FontWeight.Normal);
            IBrush brush = null;
            for (var i = 0; i < Items.Count; i++)
            {
                var item = Items[i];
                var point = new Point(0, 0);
                brush = Theme.Brushes[BrushKeys.C1];
                //成交时间
                var columnWidth = item.IsShowTradingCount ? 0.18: 0.3;
                var width = columnWidth * _parent.Bounds.Width;
                // A time in year 1970 is drawn as an empty cell instead of a clock time.
                _formattedText.Text = item.ConvertTradingTime.Year != 1970
                    ? item.ConvertTradingTime.ToString("HH:mm")
                    : "";
                _formattedText.TextAlignment = TextAlignment.Left;
                _formattedText.Constraint = new Size(width, FontSize);
                // Text is centred vertically in its row: with 24-pixel rows and 18-pixel text, row
                // 2 starts at 48 + 3 = 51.
                point = new Point(5, i * _itemHeight + (_itemHeight - _formattedText.Bounds.Height) / 2);
                context.DrawText(brush, point, _formattedText);
                // The price column begins at x = width, independent of the 5-pixel inset used for
                // the time.
                point = new Point(width, point.Y);

                //成交价格
                columnWidth = item.IsShowTradingCount ? 0.25 :0.3;
                width = columnWidth * _parent.Bounds.Width;
                // Prices use the item's own decimal count, e.g. F2 shows 10.5 as 10.50.
                _formattedText.Text = item.TradingPrice.PriceValue.ToString($"F{item.TradingPrice.DecimalDigit}");
                _formattedText.TextAlignment = TextAlignment.Right;
                _formattedText.Constraint = new Size(width, FontSize);
                // Colour compares the price with the previous close: above rises, below falls,
                // equal unchanged.
                if (item.TradingPrice.PriceValue > item.PrevClose)
                {
                    brush = Theme.Brushes[BrushKeys.DataRise];
                }
                else if (item.TradingPrice.PriceValue < item.PrevClose)
                {
                    brush = Theme.Brushes[BrushKeys.DataFall];
                }
                else
                {
                    brush = Theme.Brushes[BrushKeys.DataUnchanged];
                }
                context.DrawText(brush, point, _formattedText);
                point = new Point(point.X + width, point.Y);

                //成交数量
                columnWidth = item.IsShowTradingCount ? 0.32 :0.4;
                width = columnWidth * _parent.Bounds.Width;
                var image = GetArrowImage(item.TradingVolclass);
                int imageWidth = 0;
                if (image != null)
                {
                    imageWidth = 16;
                    // The 12-pixel icon sits flush with the column's right edge and is centred
                    // vertically in the row.
                    context.DrawImage(image, new Rect((point.X + width-12), i * _itemHeight + (_itemHeight - 12) / 2, 12, 12));
                }
                _formattedText.Text = IsDisplayAmount ? item.TradingAmount : item.TradingVolume;
                _formattedText.TextAlignment = TextAlignment.Right;
                // The text box shrinks by 16 pixels when an icon is drawn, so right-aligned text
                // ends 4 pixels before the 12-pixel icon; without an icon it uses the full column.
                _formattedText.Constraint = new Size((width - imageWidth), FontSize);
                point = new Point(point.X, point.Y);
                // The volume text takes the colour for the same direction code as the icon, with a
                // default for other codes.
                context.DrawText(GetArrowBrush(item.TradingVolclass), point, _formattedText);
                point = new Point(point.X + width, point.Y);

                if (item.IsShowTradingCount)
                {
                    //成交笔数
                    columnWidth = 0.25;
                    width = columnWidth * _parent.Bounds.Width;
                    // The count goes through Convert.ToInt32 before printing, so it shows as a
                    // whole number.
                    _formattedText.Text = Convert.ToInt32(item.TradingCount).ToString();
                    _formattedText.TextAlignment = TextAlignment.Right;
                    _formattedText.Constraint = new Size(width, FontSize);
                    point = new Point(point.X, point.Y);
                    context.DrawText(Theme.Brushes[BrushKeys.DataFieldValue],
                        point,
                        _formattedText);
                }
            }
        }

        /// <summary>
        /// Maps the direction code to an icon resource: 1 and 17 fall, 5, 16 and 21 rise, 0 or NaN
        /// unchanged; any other code gives null and no icon.
        /// </summary>
        private IImage GetArrowImage(double bit)
        {
            IImage image = null;
            if (bit == 1 || bit == 17)
            {
                image = Application.Current.FindResource("DrawingGroup.VolumeMarkFall") as DrawingImage;
            }
            else if (bit == 5 || bit == 16 || bit == 21)
            {
                image = Application.Current.FindResource("DrawingGroup.VolumeMarkRise") as DrawingImage;
            }
            else if (bit == 0 || double.IsNaN(bit))
            {
                image = Application.Current.FindResource("DrawingGroup.VolumeMarkUnchanged") as DrawingImage;
            }
            return image;
        }

        private IBrush GetArrowBrush(double bit)
        {
            // Same code mapping as GetArrowImage, but other codes keep this default brush instead
            // of null.
            IBrush brush = Theme.Brushes[BrushKeys.C2];
            if (bit == 1 || bit == 17)
            {
                brush = Theme.Brushes[BrushKeys.DataFall];
            }
            else if (bit == 5 || bit == 16 || bit == 21)
            {
                brush = Theme.Brushes[BrushKeys.DataRise];
            }
            else if (bit == 0 || double.IsNaN(bit))
            {
                brush = Theme.Brushes[BrushKeys.DataUnchanged];
            }
            return brush;
        }
    }
}
