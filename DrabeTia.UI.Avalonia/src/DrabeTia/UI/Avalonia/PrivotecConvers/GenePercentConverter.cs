/*
 * Picks a rise, fall or neutral brush from the text of a signed percentage. The bound value must
 * be a string. Exactly "--" gives the field-value brush, any other text containing '-' gives the
 * fall brush, and everything else gives the rise brush.
 */
using Avalonia.Data.Converters;
using System;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    public class GenePercentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var datavalue = (string)value;
            string key = "";
            if (datavalue.Equals("--"))
            {
                key = BrushKeys.DataFieldValue;
            }
            else
            {
                key = datavalue.Contains("-") ? BrushKeys.DataFall : BrushKeys.DataRise;
            }
            return PrivotecTheme.Brushes[key];
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
