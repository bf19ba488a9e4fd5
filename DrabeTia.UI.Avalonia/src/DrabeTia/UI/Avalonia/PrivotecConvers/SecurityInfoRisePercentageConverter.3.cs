/*
 * Turns a rise percentage into display text, either read from a WatchSecurity or taken from a bare
 * double. Any other value, including null, shows "--". ConvertBack returns null, so the binding
 * works one way only.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using DrabeTia.Glue;
using Privotec.Core;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    /// <summary>
    /// 行情涨跌百分比绑定转换
    /// </summary>
    public class SecurityInfoRisePercentageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string output = "--";
            var percent = 0d;
            if (value is WatchSecurity)
            {
                var watchObj = (value as WatchSecurity);
                percent = watchObj.RisePercentage;
                // Securities in Markets.ShanghaiStockB get three decimals and all others get two,
                // so 1.23456 shows as "1.235" versus "1.23". ToString uses the current thread
                // culture, not the culture argument.
                output = watchObj.Security.Market == Markets.ShanghaiStockB ? (percent.ToString("F3")) : (percent.ToString("F2"));
            }
            else if (value is double)
            {
                // A bare double is always given two decimals, and no percent sign is added.
                percent = System.Convert.ToDouble(value);
                output = percent.ToString("F2");
            }
            return output;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
