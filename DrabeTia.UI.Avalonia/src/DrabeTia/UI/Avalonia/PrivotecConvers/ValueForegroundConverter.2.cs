/*
 * Chooses a foreground brush for a styled value. The item's ValueColor selects a brush key, either
 * a fixed key or, for Standard and MarketUpAndDown, one chosen by comparing the value with a
 * reference or with zero. The key is then resolved through Theme.Brushes.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;
using DrabeTia.Glue;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    /// <summary>
    /// 数据前景色
    /// </summary>
    public class ValueForegroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // C1 is used for input that is not BaseStyleItemData and for ValueColor members
            // without a case below.
            string colorKey = BrushKeys.C1;
            if (value is BaseStyleItemData styleDate)
            {
                switch (styleDate.ValueColor)
                {
                    case ValueColor.DataRise:
                        colorKey = BrushKeys.DataRise;
                        break;
                    case ValueColor.DataFall:
                        colorKey = BrushKeys.DataFall;
                        break;
                    case ValueColor.Default://蓝色
                        colorKey = BrushKeys.C2;
                        break;
                    case ValueColor.Black://标准文本色
                        colorKey = BrushKeys.DataFieldValue;
                        break;
                    case ValueColor.Standard:


                        // Standard compares only when both Value and StandardValue are doubles,
                        // otherwise C1 stays. For example, 10.2 against a standard of 10.0 selects
                        // DataRise, and an equal value selects DataUnchanged.
                        if (styleDate.Value is double doubleValue && styleDate.StandardValue is double)
                        {
                            if (doubleValue == (double)styleDate.StandardValue)
                            {
                                colorKey = BrushKeys.DataUnchanged;
                            }
                            else if (doubleValue > (double)styleDate.StandardValue)
                            {
                                colorKey = BrushKeys.DataRise;
                            }
                            else
                            {
                                colorKey = BrushKeys.DataFall;
                            }
                        }
                        break;
                    case ValueColor.MarketUpAndDown:
                        // MarketUpAndDown compares only a Value that is a boxed double, otherwise
                        // C1 stays. The sign decides the key: zero is unchanged, positive is rise,
                        // negative is fall.
                        if (styleDate.Value is not double value1)
                        {
                            break;
                        }
                        if (value1 == 0)
                        {
                            colorKey = BrushKeys.DataUnchanged;
                        }
                        else if (value1 > 0)
                        {
                            colorKey = BrushKeys.DataRise;
                        }
                        else
                        {
                            colorKey = BrushKeys.DataFall;
                        }

                        break;
                    case ValueColor.SelfInfo://标题蓝色
                        colorKey = BrushKeys.SelfSecurityName;
                        break;
                }
            }

            // Every key chosen above must exist in Theme.Brushes, because the lookup happens for
            // every input.
            return Theme.Brushes[colorKey];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
