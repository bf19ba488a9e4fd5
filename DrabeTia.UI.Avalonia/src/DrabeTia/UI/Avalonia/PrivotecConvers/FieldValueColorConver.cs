/*
 * Chooses the foreground brush for a quote value. It reduces the bound object to a current value,
 * an optional previous close and a colour rule, then compares them. Plain doubles, prices, and
 * bid/ask or trade entries take the rule from the converter parameter. Watch-list entries take the
 * rule from QuoteFieldConvers.ColorMap through their field, and may force a brush key outright.
 * The static Convert applies a smaller set of rules to a watch-list entry and returns only the
 * brush key.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia;
using Avalonia.Animation;
using Privotec.Core;
using DrabeTia.Glue;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    public class FieldValueColorConver : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Stays null unless a watch-list entry supplies ForegroundKey.
            string brushKey = null;
            var field = new QuoteField(0u, "", FieldDataType.Double);
            var fieldValueColor = FieldValueColor.Macro;
            // currentValue is the value to colour and prevClose the previous close; both start as
            // NaN, so unsupported inputs skip every comparison.
            double currentValue = double.NaN;
            double prevClose = double.NaN;
            if (value is double)
            {
                currentValue = (double)value;
                // Unboxing parameter requires it to be a FieldValueColor; any other parameter
                // throws.
                fieldValueColor = (FieldValueColor)parameter;
            }
            else if (value is Price price)
            {
                currentValue = price.PriceValue;
                fieldValueColor = (FieldValueColor)parameter;
            }
            else if (value is QuoteTradingHistoryData quoteTradingHistoryData)
            {
                currentValue = quoteTradingHistoryData.TradingPrice.PriceValue;
                prevClose = quoteTradingHistoryData.PrevClose;
                fieldValueColor = (FieldValueColor)parameter;
            }
            else if (value is QuoteAskBidData quoteAskBidData)
            {
                currentValue = quoteAskBidData.Price.PriceValue;
                prevClose = quoteAskBidData.PrevClose;
                fieldValueColor = (FieldValueColor)parameter;
            }
            else if (value is SecurityWatchData securityWatchData)
            {
                // Only this branch replaces field, and it ignores the converter parameter, so
                // fieldValueColor stays Macro until the map lookup below.
                field = (QuoteField)securityWatchData.FieldInfo;
                currentValue = securityWatchData.FieldValue.ValueAsDouble();
                prevClose = securityWatchData.PrevClose;
                
                //若指定了画笔则跳过其他判断
                if (!string.IsNullOrEmpty(securityWatchData.ForegroundKey))
                {
                    brushKey = securityWatchData.ForegroundKey;
                    // Setting currentValue to NaN skips the switch, so the forced key is returned as
                    // it is.
                    currentValue = double.NaN;
                }
            }

            if (string.IsNullOrEmpty(brushKey))
            {
                brushKey = BrushKeys.C2;
                if (!field.IsBad())
                {
                    // When the field is missing from the map, TryGetValue sets fieldValueColor to
                    // the enum's default, replacing any rule taken from the parameter.
                    QuoteFieldConvers.ColorMap.TryGetValue(field, out fieldValueColor);
                    brushKey = QuoteFieldConvers.GetBrushKey(fieldValueColor);
                }
            }
            if (!double.IsNaN(currentValue))
            {
                // Plain rules fall through to the end and take their brush directly from the rule.
                // Comparison rules return inside their case, and keep the key chosen above when
                // none of their tests holds.
                switch (fieldValueColor)
                {
                    case FieldValueColor.Unchanged:
                        break;
                    case FieldValueColor.Macro:
                        break;
                    case FieldValueColor.Rise:
                        break;
                    case FieldValueColor.Fall:
                        break;
                    case FieldValueColor.SelfStockName:
                        break;
                    case FieldValueColor.RiseFallByPreClose:
                        {
                            // Field YJLX is always shown as unchanged, whatever its value.
                            if (field == QuoteFields.YJLX)
                            {
                                brushKey = QuoteFieldConvers.GetBrushKey(FieldValueColor.Unchanged);
                            }
                            else if (currentValue > prevClose)
                            {
                                brushKey = QuoteFieldConvers.GetBrushKey(FieldValueColor.Rise);
                            }
                            else if (currentValue < prevClose)
                            {
                                brushKey = QuoteFieldConvers.GetBrushKey(FieldValueColor.Fall);
                            }
                            else if (currentValue == prevClose)
                            {
                                brushKey = QuoteFieldConvers.GetBrushKey(FieldValueColor.Unchanged);
                            }
                            return PrivotecTheme.Brushes[brushKey];
                        }
                    case FieldValueColor.RiseFallByZero:
                        {
                            if (currentValue > 0)
                            {
                                brushKey = QuoteFieldConvers.GetBrushKey(FieldValueColor.Rise);
                            }
                            else if (currentValue < 0)
                            {
                                brushKey = QuoteFieldConvers.GetBrushKey(FieldValueColor.Fall);
                            }
                            else
                            {
                                brushKey = QuoteFieldConvers.GetBrushKey(FieldValueColor.Unchanged);
                            }
                            return PrivotecTheme.Brushes[brushKey];
                        }
                    case FieldValueColor.RiseFallByVolclass:
                        {
                            // Codes 1 and 17 fall, 5, 16 and 21 rise and 0 is unchanged, matching
                            // ArrowMarkConver; any other code keeps the earlier key.
                            if (currentValue == 1 || currentValue == 17)
                            {
                                brushKey = QuoteFieldConvers.GetBrushKey(FieldValueColor.Fall);
                            }
                            else if (currentValue == 5 || currentValue == 16 || currentValue == 21)
                            {
                                brushKey = QuoteFieldConvers.GetBrushKey(FieldValueColor.Rise);
                            }
                            else if (currentValue == 0)
                            {
                                brushKey = QuoteFieldConvers.GetBrushKey(FieldValueColor.Unchanged);
                            }
                            return PrivotecTheme.Brushes[brushKey];
                        }
                    default:
                        return PrivotecTheme.Brushes[brushKey];
                }
                brushKey = QuoteFieldConvers.GetBrushKey(fieldValueColor);
                return PrivotecTheme.Brushes[brushKey];
            }
            return PrivotecTheme.Brushes[brushKey];
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        /// <summary>
        /// Returns the brush key for a watch-list entry under a given rule; only RiseFallByPreClose
        /// and Macro change it from the default C2.
        /// </summary>
        public static string Convert(SecurityWatchData securityWatchData, FieldValueColor fieldValueColor)
        {
            string brushKey = BrushKeys.C2;
            switch (fieldValueColor)
            {
                case FieldValueColor.RiseFallByPreClose:
                    double currentValue = securityWatchData.FieldValue.ValueAsDouble();
                    double prevClose = securityWatchData.PrevClose;
                    if (currentValue > prevClose)
                    {
                        brushKey = QuoteFieldConvers.GetBrushKey(FieldValueColor.Rise);
                        break;
                    }
                    if (currentValue < prevClose)
                    {
                        brushKey = QuoteFieldConvers.GetBrushKey(FieldValueColor.Fall);
                        break;
                    }
                    // Reached when neither comparison holds, including when either side is NaN, so
                    // a missing previous close counts as unchanged.
                    brushKey = QuoteFieldConvers.GetBrushKey(FieldValueColor.Unchanged);
                    break;
                case FieldValueColor.Macro:
                    brushKey = QuoteFieldConvers.GetBrushKey(fieldValueColor);
                    break;
                default:
                    break;
            }
            return brushKey;
        }
    }
}
