/*
 * Draws a table of trades straight into a drawing context through a TradeItemSeries owned by the
 * table, with no child controls. The table passes its FontSize and IsDisplayAmount changes to the
 * series; Plot stores the items and row height and then asks for a repaint. Render picks a
 * two-column time-and-price layout when the security's market reports IsOneOfForeign, otherwise a
 * three- or four-column layout. Column widths are fractions of the parent's current width, so each
 * repaint follows resizes. Prices are coloured against the previous close, and volume text and
 * arrows by the item's direction code.
 */
using DrabeTia.Glue;
using Avalonia;
using Avalonia.Media;
using DrabeTia.UI;
using Privotec.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Controls;

namespace DrabeTia.Widgets
{
    public class TradeHistoryTable : DrawingTablePanel<QuoteTradingHistoryData>
    {

        /// <summary>
        /// 字体大小
        /// </summary>
        public static readonly StyledProperty<double> FontSizeProperty = AvaloniaProperty.Register<TradeHistoryTable, double>(nameof(FontSize), defaultValue: 12d);

        public double FontSize
        {
            get => GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        /// <summary>
        /// 是否展示成交额
        /// </summary>
        public static readonly StyledProperty<bool> IsDisplayAmountProperty = AvaloniaProperty.Register<TradeHistoryTable, bool>(nameof(IsDisplayAmount), defaultValue: false);

        public bool IsDisplayAmount
        {
            get => GetValue(IsDisplayAmountProperty);
            set => SetValue(IsDisplayAmountProperty, value);
        }

        public TradeHistoryTable()
        {
            // The series is created and added to the tree before the handlers below send values to
            // it.
            _dataSeries = new TradeItemSeries(this);
            SetSeriesToTree(_dataSeries);

            // Each handler observes only this table's own values; the font size handler also
            // receives the current value at once. A new font size takes effect at the next render;
            // nothing is replotted here.
            this.GetObservable(FontSizeProperty).Subscribe(value =>
            {
                ((TradeItemSeries)_dataSeries).FontSize = value;
            });

            // Replots with the current Items and ActualItemHeight so the volume column switches
            // between amount and volume right away.
            this.GetPropertyChangedObservable(IsDisplayAmountProperty).Subscribe(arg =>
            {
                if (arg.Sender != this) return;
                ((TradeItemSeries)_dataSeries).IsDisplayAmount = (bool)arg.NewValue;
                ((TradeItemSeries)_dataSeries).Plot(Items, ActualItemHeight);
            });
        }
    }

    internal class TradeItemSeries : BaseItemSeries<QuoteTradingHistoryData>
    {
        /// <summary>
        /// Row height from the last Plot; row i starts at y = i * _itemHeight.
        /// </summary>
        private double _itemHeight;

        public bool IsDisplayAmount { get; set; }

        public override IList<QuoteTradingHistoryData> Items { get; protected set; }

        public double FontSize { get; set; } = 14;

        public TradeItemSeries(Avalonia.Visual visual) : base(visual)
        {
        }

        public override void Clear()
        {
        }

        public override double GetAutoItemHeight()
        {
            // Measures an empty string in the default family at FontSize to get one line's height,
            // which serves as the automatic row height.
            FormattedText formattedText = new FormattedText("", CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
                new Typeface(FontKeys.DefaultFamily), FontSize, null);

            return formattedText.Height;
        }

        public override void Plot(IList<QuoteTradingHistoryData> data, double itemHeight)
        {
            // Keeps the list reference itself, so later changes to that list appear at the next
            // render.
            Items = data;
            _itemHeight = itemHeight;
            BeginInvoke(InvalidateVisual);
        }

        public override void Render(DrawingContext context)
        {
            // A null anywhere in the chain yields false and falls through to the normal layout.
            if ((_parent as TradeHistoryTable)?.Security?.Market?.IsOneOfForeign() == true)
            {
                RenderForeignExchange(context);
                return;
            }

            RenderNormal(context);
        }

        public void RenderNormal(DrawingContext context)
        {
            if (Items == null || Items.Count == 0)
                return;

            IBrush _foreground = null;

            for (int i = 0; i < Items.Count; i++)
            {
                var item = Items[i];
                double left = 0;
                _foreground = PrivotecTheme.Brushes[BrushKeys.C1];
                double width = 0;
                // With a count column the widths are 18%, 25%, 32% and 25%; without it 30%, 30%
                // and 40%. Example: a 400-wide parent with counts gives 72, 100, 128 and 100.
                width = (item.IsShowTradingCount ? 0.18 : 0.3) * _parent.Bounds.Width; //时间列宽
                // Times in year 1970 draw as blank; all others print as hours and minutes.
                var text = item.ConvertTradingTime.Year == 1970 ? "" : item.ConvertTradingTime.ToString("HH:mm");
                FormattedText formattedText = new FormattedText(text, CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
         new Typeface(FontKeys.DefaultFamily), FontSize, _foreground)
                {
                    TextAlignment = TextAlignment.Left,
                    MaxTextWidth = width > 0 ? width : 0,
                    MaxTextHeight = FontSize * 2,
                    Trimming = TextTrimming.CharacterEllipsis
                };

                // Centres the text in its row, and the time column is drawn 5 px in from the left
                // edge. Example: row 2, height 20, text height 14 gives y = 40 + 3 = 43.
                Point pt = new Point(5, i * _itemHeight + (_itemHeight - formattedText.Height) / 2);
                context.DrawText(formattedText, pt);

                left += width;
                pt = new Point(left, pt.Y);

                width = (item.IsShowTradingCount ? 0.25 : 0.3) * _parent.Bounds.Width; //价格列宽
                // Equal to the previous close uses the unchanged brush.
                if (item.TradingPrice.PriceValue > item.PrevClose)
                {
                    _foreground = PrivotecTheme.Brushes[BrushKeys.DataRise];
                }
                else if (item.TradingPrice.PriceValue < item.PrevClose)
                {
                    _foreground = PrivotecTheme.Brushes[BrushKeys.DataFall];
                }
                else
                {
                    _foreground = PrivotecTheme.Brushes[BrushKeys.DataUnchanged];
                }

                // The decimal count selects the format, so DecimalDigit 2 turns 12.5 into "12.50".
                text = item.TradingPrice.PriceValue.ToString($"F{item.TradingPrice.DecimalDigit}");
                formattedText = new FormattedText(text, CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
                   new Typeface(FontKeys.DefaultFamily), FontSize, _foreground)
                {
                    TextAlignment = TextAlignment.Right,
                    MaxTextWidth = width > 0 ? width : 0,
                    MaxTextHeight = FontSize * 2,
                    Trimming = TextTrimming.CharacterEllipsis
                };
                context.DrawText(formattedText, pt);
                left += width;

                width = (item.IsShowTradingCount ? 0.32 : 0.4) * _parent.Bounds.Width; //数量列宽
                // A null image (a code outside the known groups) draws no arrow and leaves the
                // full width for text.
                var image = GetArrowImage(item.TradingVolclass);
                int addwidth = 0;
                if (image != null)
                {
                    addwidth = 16;
                    // The 12 px arrow sits against the column's right edge, and the text width is
                    // cut by 16 so right-aligned text ends just before it.
                    context.DrawImage(image, new Rect(left + width - 12, i * _itemHeight + (_itemHeight - 12) / 2, 12, 12));
                }

                // Both fields are drawn as given with no formatting.
                text = IsDisplayAmount ? item.TradingAmount : item.TradingVolume;
                formattedText = new FormattedText(text, CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
                   new Typeface(FontKeys.DefaultFamily), FontSize, GetArrowBrush(item.TradingVolclass))
                {
                    TextAlignment = TextAlignment.Right,
                    MaxTextWidth = width - addwidth > 0 ? width - addwidth : 0,
                    MaxTextHeight = FontSize * 2,
                    Trimming = TextTrimming.CharacterEllipsis
                };

                pt = new Point(left, pt.Y);
                context.DrawText(formattedText, pt);
                left += width;

                // The count column is drawn only for items whose IsShowTradingCount is set,
                // matching the narrower widths chosen above.
                if (item.IsShowTradingCount)
                {
                    width = 0.25 * _parent.Bounds.Width;//成交笔数列宽
                    text = Convert.ToInt32(item.TradingCount).ToString();
                    formattedText = new FormattedText(text, CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
                       new Typeface(FontKeys.DefaultFamily), FontSize, PrivotecTheme.Brushes[BrushKeys.DataFieldValue])
                    {
                        TextAlignment = TextAlignment.Right,
                        MaxTextWidth = width > 0 ? width : 0,
                        MaxTextHeight = FontSize * 2,
                        Trimming = TextTrimming.CharacterEllipsis
                    };
                    pt = new Point(left, pt.Y);
                    context.DrawText(formattedText, pt);
                }
            }
        }
        /// <summary>
        /// Same row geometry as the normal layout, but with only two half-width columns, time and
        /// price; volume, arrows and counts are not drawn.
        /// </summary>
        public void RenderForeignExchange(DrawingContext context)
        {
            if (Items == null || Items.Count == 0)
                return;

            IBrush _foreground = null;

            for (int i = 0; i < Items.Count; i++)
            {
                var item = Items[i];
                double left = 0;
                _foreground = PrivotecTheme.Brushes[BrushKeys.C1];
                double width = 0.5 * _parent.Bounds.Width;
                var text = item.ConvertTradingTime.Year == 1970 ? "" : item.ConvertTradingTime.ToString("HH:mm");
                FormattedText formattedText = new FormattedText(text, CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
                new Typeface(FontKeys.DefaultFamily), FontSize, _foreground)
                {
                    TextAlignment = TextAlignment.Left,
                    MaxTextWidth = width > 0 ? width : 0,
                    MaxTextHeight = FontSize * 2,
                    Trimming = TextTrimming.CharacterEllipsis
                };

                Point pt = new Point(5, i * _itemHeight + (_itemHeight - formattedText.Height) / 2);
                context.DrawText(formattedText, pt);

                left += width;
                pt = new Point(left, pt.Y);

                width = 0.5 * _parent.Bounds.Width; //价格列宽
                if (item.TradingPrice.PriceValue > item.PrevClose)
                {
                    _foreground = PrivotecTheme.Brushes[BrushKeys.DataRise];
                }
                else if (item.TradingPrice.PriceValue < item.PrevClose)
                {
                    _foreground = PrivotecTheme.Brushes[BrushKeys.DataFall];
                }
                else
                {
                    _foreground = PrivotecTheme.Brushes[BrushKeys.DataUnchanged];
                }

                text = item.TradingPrice.PriceValue.ToString($"F{item.TradingPrice.DecimalDigit}");
                formattedText = new FormattedText(text, CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
                   new Typeface(FontKeys.DefaultFamily), FontSize, _foreground)
                {
                    TextAlignment = TextAlignment.Right,
                    MaxTextWidth = width > 0 ? width : 0,
                    MaxTextHeight = FontSize * 2,
                    Trimming = TextTrimming.CharacterEllipsis
                };
                context.DrawText(formattedText, pt);
            }

        }


        /// <summary>
        /// Maps direction codes to the fall, rise or unchanged drawing from application resources,
        /// with NaN treated as unchanged. Any other code, or a resource that is not a DrawingImage,
        /// returns null.
        /// </summary>
        private IImage GetArrowImage(double bit)
        {
            //红箭头（向上）（下跌）
            //绿箭头（向下）（上涨）
            //灰色-（平）
            //对应弹出显示
            IImage image = null;
            if (bit == 1 || bit == 17)//分笔-小单打压，机构卖，原始数据-1
            {
                image = Application.Current.FindResource("DrawingGroup.VolumeMarkFall") as DrawingImage;
            }
            else if (bit == 5 || bit == 16 || bit == 21)//分笔-小单推升，机构买，原始数据-2
            {
                image = Application.Current.FindResource("DrawingGroup.VolumeMarkRise") as DrawingImage;
            }
            else if (bit == 0 || double.IsNaN(bit))
            {
                image = Application.Current.FindResource("DrawingGroup.VolumeMarkUnchanged") as DrawingImage;
            }
            return image;
        }
        /// <summary>
        /// Uses the same code groups as GetArrowImage so the text colour matches the arrow; codes
        /// outside them fall back to C2.
        /// </summary>
        private IBrush GetArrowBrush(double bit)
        {
            //红箭头（向上）（下跌）
            //绿箭头（向下）（上涨）
            //灰色-（平）
            //对应弹出显示
            IBrush brush = PrivotecTheme.Brushes[BrushKeys.C2];
            if (bit == 1 || bit == 17)//分笔-小单打压，机构卖，原始数据-1
            {
                brush = PrivotecTheme.Brushes[BrushKeys.DataFall];
            }
            else if (bit == 5 || bit == 16 || bit == 21)//分笔-小单推升，机构买，原始数据-2
            {
                brush = PrivotecTheme.Brushes[BrushKeys.DataRise];
            }
            else if (bit == 0 || double.IsNaN(bit))
            {
                brush = PrivotecTheme.Brushes[BrushKeys.DataUnchanged];
            }
            return brush;
        }
    }


}
