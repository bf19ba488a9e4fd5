/*
 * Shows a double fraction as a signed percent; NaN gives "--". The P2 format multiplies by 100
 * with two decimals in the current culture, and '+' is added for positives, so 0.0125 gives
 * "+1.25%" under en-US. Negatives keep P2's minus. The value must be a boxed double, and
 * ConvertBack is not supported.
 */
using Avalonia;
using Avalonia.Data.Converters;
using System;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    /// <summary>
    /// 字符串样式转换
    /// </summary>
    public class PercentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var result = "--";
            var fraction = (double)value;
            if (!double.IsNaN(fraction))
            {
                result = fraction.ToString("P2");
                if (fraction > 0)
                {
                    result = "+" + result;
                }
            }
            return result;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }
}
