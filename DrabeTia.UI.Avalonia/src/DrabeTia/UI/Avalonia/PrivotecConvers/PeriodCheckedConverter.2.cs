/*
 * Multi-binding converter that decides whether a period option shows as checked. It is true only
 * when the first two values are equal Periods and neither of the two flag values is true. A list
 * of fewer than four values, or a null in either period slot, gives false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;
using Privotec.Core;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    public class PeriodCheckedConverter : IMultiValueConverter
    {
        public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values != null && values.Count >= 4)
            {
                object value1 = values[0];
                object value2 = values[1];
                var b1 = values[2];
                var b2 = values[3];
                if (value1 != null && value2 != null)
                {
                    // Either flag set to true overrides the period comparison. A flag that is not
                    // a bool counts as false.
                    if ((b1 is bool && (bool) b1) || (b2 is bool && (bool) b2))
                    {
                        return false;
                    }
                    // Both values must be Period here, or the cast throws.
                    return (Period) value1 == (Period) value2;
                }
            }
            return false;
        }
    }
}
