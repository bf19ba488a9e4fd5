/*
 * Turns a BaseStyleItemData into display text according to its ValueFormat, using its Digits for
 * decimal places. The value must already have the CLR type the format expects; otherwise, and for
 * non-styled input, "--" is shown. Amounts are scaled into ten-thousand-based units, and money and
 * increase percentages get a "+" when positive.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using DrabeTia.Glue;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    public class ValueFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = "--";

            if (value is BaseStyleItemData styleData)
            {
                switch (styleData.ValueFormat)
                {
                    case ValueFormat.String://原始文本

                        // Only a string value is shown as is; any other type keeps "--".
                        if (styleData.Value is string)
                        {
                            text = styleData.Value as string;
                        }
                        break;

                    case ValueFormat.Integer://整数

                        // Only a boxed int qualifies, so a long or double value shows "--".
                        if (styleData.Value is int)
                        {
                            text = styleData.Value.ToString();
                        }
                        break;

                    case ValueFormat.MarketPrice://行情价格
                        if (styleData.Value is double)
                        {
                            // For example, 12.3456 with Digits 2 prints "12.35".
                            text = ((double)styleData.Value).ToString($"F{styleData.Digits}");
                        }

                        break;

                    case ValueFormat.MarketVolume://行情数量
                    case ValueFormat.Money://金额
                        if (styleData.Value is double)
                        {
                            double dbMoney = (double)styleData.Value;

                            if (!double.IsNaN(dbMoney))
                            {
                                // The thresholds are strict: above 1E12 uses 万亿, above 1E8 uses 亿,
                                // above 10000 uses 万, and anything else prints raw. For example,
                                // 2.5E9 with Digits 2 prints "25.00亿", while exactly 10000 prints
                                // "10000.00". Negative amounts never reach a threshold, so they
                                // always print raw.
                                if (dbMoney > 1E12)
                                {
                                    text = (dbMoney / 1E12).ToString($"F{styleData.Digits}") + "万亿";
                                }
                                else if (dbMoney > 1E8)
                                {
                                    text = (dbMoney / 1E8).ToString($"F{styleData.Digits}") + "亿";
                                }
                                else if (dbMoney > 10000)
                                {
                                    text = (dbMoney / 10000).ToString($"F{styleData.Digits}") + "万";
                                }
                                else
                                {
                                    text = ((double)styleData.Value).ToString($"F{styleData.Digits}");
                                }

                                // Only Money gets a "+" for positive values. MarketVolume stays
                                // unsigned, and zero is never signed.
                                if (styleData.ValueFormat == ValueFormat.Money)
                                {
                                    if ((double)styleData.Value > 0)
                                    {
                                        text = "+" + text;
                                    }
                                }
                            }
                        }

                        break;
                    case ValueFormat.Percentage://百分比
                    case ValueFormat.IncreasePercentage:
                        if (styleData.Value is double)
                        {
                            var fetchValue = System.Convert.ToDouble(styleData.Value);
                            if (!double.IsNaN(fetchValue))
                            {
                                // The value is expected in percent units already, so 1.5 with
                                // Digits 2 prints "1.50%". IncreasePercentage adds "+" only for
                                // positive values.
                                text = fetchValue.ToString($"F{styleData.Digits}") + "%";

                                if (styleData.ValueFormat == ValueFormat.IncreasePercentage)
                                {
                                    if (fetchValue > 0)
                                    {
                                        text = "+" + text;
                                    }
                                }
                            }
                        }

                        break;

                }
            }

            return text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
