/*
 * Turns a BaseStyleItemData into display text for a quote field, choosing the layout from its
 * ValueFormat and the decimal count from its Digits. A value whose runtime type doesn't match its
 * format, a NaN, or an unhandled format all fall through to the "--" placeholder. Large-number
 * formats are scaled into Chinese units, and change or percent formats get a leading plus sign
 * when positive.
 */
using Avalonia.Data.Converters;
using DrabeTia.Glue;
using System;
using System.Globalization;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    public class ValueFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Placeholder returned when value is not a BaseStyleItemData, when Value has the wrong
            // type for its format, or when Value is NaN.
            string strValue = "--";

            BaseStyleItemData item = value as BaseStyleItemData;
            if (item != null)
            {
                switch (item.ValueFormat)
                {
                    case ValueFormat.Int:                   // 整数
                        if (item.Value is int)
                            strValue = item.Value.ToString();
                        break;
                    case ValueFormat.Count:                 // 个数 (the interval statistics' counts)
                        if (item.Value is int)
                            strValue = item.Value.ToString();
                        break;
                    case ValueFormat.Price2:                // 价格, Digits decimals
                        if (item.Value is double price && !double.IsNaN(price))
                            strValue = price.ToString($"F{item.Digits}");
                        break;
                    case ValueFormat.PRatio:                // 比例, already in percent
                    case ValueFormat.WholeNumber:           // 涨跌幅, signed
                        if (item.Value is double ratio && !double.IsNaN(ratio))
                            strValue = (item.ValueFormat == ValueFormat.WholeNumber && ratio > 0 ? "+" : "") + ratio.ToString($"F{item.Digits}") + "%";
                        break;
                    case ValueFormat.Money:                 // 金额
                    case ValueFormat.TotalNumber:           // 大数
                    case ValueFormat.Change:                // 行情
                        if (item.Value is double)
                        {
                            double fValue = (double)item.Value;
                            if (!double.IsNaN(fValue))
                            {
                                // Each threshold is a strict greater-than, so exactly 10000 stays
                                // unscaled as "10000.00" with Digits 2, while 250000000 becomes
                                // "2.50亿". Negative values never pass any threshold: -50000 prints
                                // as "-50000.00".
                                if (fValue > 1000000000000) strValue = (fValue / 1000000000000).ToString($"F{item.Digits}") + "万亿";
                                else if (fValue > 100000000) strValue = (fValue / 100000000).ToString($"F{item.Digits}") + "亿";
                                else if (fValue > 10000) strValue = (fValue / 10000).ToString($"F{item.Digits}") + "万";
                                else strValue = ((double)item.Value).ToString($"F{item.Digits}");
                                // The sign test uses the unscaled value, and zero gets no sign.
                                // With Digits 1, 35000 shown as Change gives "+3.5万".
                                if (item.ValueFormat == ValueFormat.Change && (double)item.Value > 0) strValue = "+" + strValue;
                            }
                        }
                        break;
                    case ValueFormat.Ratio:
                    case ValueFormat.Percent:               // 百分比
                        if (item.Value is double)
                        {
                            if (!double.IsNaN((double)item.Value))
                            {
                                // The value is not multiplied by 100, so 1.5 with Digits 2 reads
                                // "1.50%". Only Percent adds "+" when positive; Ratio never does.
                                strValue = ((double)item.Value).ToString($"F{item.Digits}") + "%";
                                if (item.ValueFormat == ValueFormat.Percent && (double)item.Value > 0) strValue = "+" + strValue;
                            }
                        }
                        break;
                    case ValueFormat.String:                // 字符串
                        if (item.Value is string)
                            strValue = item.Value as string;
                        break;
                    case ValueFormat.FormatString:          // 自定义字符串格式
                        if (item.Value is double)
                        {
                            if (!double.IsNaN((double)item.Value))
                            {
                                strValue = ((double)item.Value).ToString($"F{item.Digits}");
                            }
                        }
                        break;
                }
            }

            return strValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
