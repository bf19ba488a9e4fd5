/*
 * Returns true when the first two bound values have equal string forms; fewer than two values give
 * false, and any values after the second are ignored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data.Converters;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    public class PageTagVisibleConver : IMultiValueConverter
    {
        public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values != null && values.Count > 1)
            {
                return values[0].ToString().Equals(values[1].ToString());
            }
            else
            {
                return false;
            }
        }
    }
}
