/*
 * Turns a percentage-change text into its display form by adding a sign and a percent mark, while
 * passing marker texts through unchanged.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    public class CloseTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var str = "";
            var strOld = (string)value;
            if (!string.IsNullOrEmpty(strOld))
            {
                // Texts equal to 涨停板 or containing -- are shown as given. Otherwise "-1.23"
                // becomes "-1.23%" and "1.23" becomes "+1.23%", so zero also gets a plus sign.
                if (strOld.Equals("涨停板") || strOld.Contains("--"))
                {
                    str = strOld;
                }
                else if (strOld.Contains("-"))
                {
                    str = strOld + @"%";
                }
                else
                {
                    str = @"+" + strOld + @"%";
                }
            }
            return str;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
