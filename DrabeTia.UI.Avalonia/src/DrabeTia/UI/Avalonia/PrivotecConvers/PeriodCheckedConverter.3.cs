/*
 * Multi-binding converter that yields true only when the first two bound values are equal Period
 * values and neither of the next two values is a true boolean.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data.Converters;
using Privotec.Core;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    /// <summary>
    /// 行情切换周期绑定值转换
    /// </summary>
    public class PeriodCheckedConverter : IMultiValueConverter
    {
        public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
        {
            bool flg;
            bool out1;
            // A null list or fewer than four values gives false.
            if (values != null && values.Count >= 4)
            {
                var p1 = values[0];
                var p2 = values[1];
                var p3 = values[2];
                var p4 = values[3];

                // A null period, or a true third or fourth value, gives false; flag values that
                // are not booleans do not block the comparison.
                if (p1 == null || p2 == null || (p3 is bool && (flg = (bool)p3)) || (p4 is bool && (out1 = (bool)p4)))
                {
                    return false;
                }
                else
                {
                    return (Period)p1 == (Period)p2;
                }
            }
            return false;
        }
    }
}
