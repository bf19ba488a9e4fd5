/*
 * Tells whether a period option is the selected one. It returns true only when the first two
 * values are non-null and equal after casting to Period. Fewer values or a null gives false, and a
 * value that isn't a Period throws.
 */
using Avalonia.Data.Converters;
using DrabeTia.Util;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    public class PeriodCheckedConverter : IMultiValueConverter
    {
        public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values != null && values.Count >= 2)
            {
                object isselect = values[0];
                object period = values[1];

                if (isselect == null || period == null)
                {
                    return false;
                }
                bool isMatch = (Privotec.Core.Period)isselect == (Privotec.Core.Period)period;
                return isMatch;

            }
            return false;
        }
    }

}
