/*
 * Formats a rise percentage as plain text with no sign and no percent symbol. A WatchSecurity
 * supplies its RisePercentage, shown with three decimals on ShanghaiStockB and two elsewhere. A
 * bare boxed double always gets two decimals, and any other input, including null, shows "--".
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Sdk;
using DrabeTia.Glue;
using DrabeTia.UI.Util;
using Markets = Privotec.Core.Markets;
using QuoteFields = Privotec.Core.QuoteFields;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    /// <summary>
    /// 行情行数据取值转换器
    /// </summary>
    public class SecurityInfoRisePercentageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text="--";
            double rise = 0;
            if (value is WatchSecurity watchSecurity)
            {
                rise = watchSecurity.RisePercentage;
                // Rounding uses the current culture's decimal format; for example, 1.2345 gives
                // "1.235" on ShanghaiStockB and "1.23" on other markets.
                text = watchSecurity.Security.Market == Markets.ShanghaiStockB ? rise.ToString("F3") : rise.ToString("F2");
            }
            else if (value is double)
            {
                rise = System.Convert.ToDouble(value);
                text = rise.ToString("F2");
            }
            return text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
