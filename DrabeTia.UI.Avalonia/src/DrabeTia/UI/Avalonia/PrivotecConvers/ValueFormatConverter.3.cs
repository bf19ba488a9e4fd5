/*
 * Formats a BaseStyleItemData cell value as table text, using its ValueFormat and Digits. Each
 * format accepts one runtime type (int, double or string). A different type, NaN in the scaled or
 * percentage formats, an unlisted format, or input that is not a BaseStyleItemData leaves the
 * placeholder "--". Large absolute and incremental numbers are scaled into 万, 亿 or 万亿 units, and
 * the signed formats put "+" before positive values. Number text follows the current thread
 * culture, and ConvertBack returns null, so conversion is one way.
 */
using System;
using Avalonia.Data.Converters;
using Privotec.Core;
using DrabeTia.Glue;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    /// <summary>
    /// 格式化表格文本
    /// </summary>
    public class ValueFormatConverter : IValueConverter
    {
        //文本格式转换规则
        //1.绝对值，例如价格字段,大数值按万、亿、万亿换算
        //2.增减值，例如涨跌字段,正数前加+
        //3.百分比显示，需要值加百分号，并且带有小数点位数。
        //4.正负百分比，正数前加+
        //5.整数,转换为字符串
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string outputValue = "--";
            if (value is BaseStyleItemData)
            {
                var entity = value as BaseStyleItemData;

                double number;

                switch (entity.ValueFormat)
                {
                    case ValueFormat.Int:
                        // Only a boxed int passes here; a boxed long or double yields "--".
                        if (entity.Value is int)
                        {
                            outputValue = entity.Value.ToString();
                        }
                        break;
                    case ValueFormat.Absolute:
                    case ValueFormat.Incremental:
                        if (entity.Value is double)
                        {
                            number = (double)entity.Value;
                            // Breaking out of the switch on NaN leaves "--" in place of the text
                            // "NaN".
                            if (double.IsNaN(number))
                            {
                                break;
                            }
                            // The thresholds are strict and tested from largest to smallest, so
                            // exactly 10000 stays unscaled, while 123456 with Digits 2 gives
                            // "12.35万". Negative numbers never pass these tests, so -123456 prints
                            // unscaled.
                            if (number > 1000000000000)
                            {
                                outputValue = ((double)number / 1000000000000).ToString("F" + entity.Digits) + "万亿";
                            }
                            else if (number > 100000000)
                            {
                                outputValue = ((double)number / 100000000).ToString("F" + entity.Digits) + "亿";
                            }
                            else if (number > 10000)
                            {
                                outputValue = ((double)number / 10000).ToString("F" + entity.Digits) + "万";
                            }
                            else
                            {
                                outputValue = ((double)entity.Value).ToString("F" + entity.Digits);
                            }
                            // The sign test uses the unscaled value. Zero gets no prefix, and
                            // negatives already carry "-".
                            if (entity.ValueFormat == ValueFormat.Incremental && (double)entity.Value > 0)
                            {
                                outputValue = "+" + outputValue;
                            }
                        }
                        break;
                    case ValueFormat.Direct:
                        // Strings pass through unchanged; a null Value is not a string and gives
                        // "--".
                        if (entity.Value is string)
                        {
                            outputValue = entity.Value as string;
                        }
                        break;
                    case ValueFormat.Percentage:
                    case ValueFormat.PlusMinusPercentage:
                        if (entity.Value is double)
                        {
                            number = (double)entity.Value;
                            if (double.IsNaN(number))
                            {
                                break;
                            }
                            // The value is printed as stored, not multiplied by 100, so 0.05 with
                            // Digits 2 shows "0.05%".
                            outputValue = ((double)entity.Value).ToString("F" + entity.Digits) + "%";
                            if (entity.ValueFormat == ValueFormat.PlusMinusPercentage && (double)entity.Value > 0)
                            {
                                outputValue = "+" + outputValue;
                            }
                        }
                        break;
                    case ValueFormat.NormalDigits:
                        if (entity.Value is double)
                        {
                            // NormalDigits only applies the decimal count, with no unit scaling,
                            // sign or NaN check.
                            outputValue = ((double)entity.Value).ToString("F" + entity.Digits);
                        }
                        break;
                    default:
                        break;
                }
            }
            return outputValue;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
