/*
 * Formats a rise percentage as a bare number, keeping a minus but adding no plus and no '%'. A
 * WatchSecurity uses RisePercentage with 3 decimals on ShanghaiStockB and 2 elsewhere, so 1.5
 * gives "1.500" or "1.50". A plain double always gets 2 decimals, and any other value shows "--".
 */
using Avalonia.Data.Converters;
using DrabeTia.Glue;
using System;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    public class SecurityInfoRisePercentageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var result = "--";
            double risePer = 0;
            if (value is WatchSecurity watchSecurity)
            {
                risePer = watchSecurity.RisePercentage;
                result = watchSecurity.Security.Market == Privotec.Core.Markets.ShanghaiStockB ? risePer.ToString("F3") ?? "" : risePer.ToString("F2") ?? " ";
            }
            else if (value is double doubleValue)//head
            {
                risePer = System.Convert.ToDouble(value);
                result = risePer.ToString("F2") ?? "";
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
