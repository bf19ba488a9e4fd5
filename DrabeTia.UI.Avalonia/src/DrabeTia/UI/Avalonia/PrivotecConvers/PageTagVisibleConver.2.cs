/*
 * Multi-binding converter that reports whether the first two bound values have the same text form.
 * Fewer than two values, or a null list, gives false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    /// <summary>
    /// 页面可见性判断
    /// </summary>
    public class PageTagVisibleConver : IMultiValueConverter
    {
        public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
        {
           
            if (values != null && values.Count >= 2)
            {
                // Both values must be non-null because ToString is called on each. The comparison
                // is ordinal on the text, so an int 1 and the string "1" count as equal.
                return values[0].ToString().Equals(values[1].ToString());
            }
            return false;

        }
    }
}
