/*
 * Reports whether the first two bound values have equal ToString text. Fewer than two values gives
 * false, and a null among the first two throws.
 */
using Avalonia.Data.Converters;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    public class PageTagVisibleConver : IMultiValueConverter
    {
        public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values != null && values.Count >= 2)
            {
             return   values[0].ToString().Equals(values[1].ToString());
            }
            return false;
        }
    }

}
