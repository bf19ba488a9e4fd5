/*
 * Picks a theme brush for a value: rise for positive, fall for negative, unchanged otherwise,
 * looked up in PrivotecTheme.Brushes. Strings are judged by sign characters, doubles by comparison
 * with zero; ConvertBack returns null.
 */
using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    public class NumberStrColorConver : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            //根据数值判断红拉升、黄平盘、绿下降
            string brushKey = BrushKeys.DataUnchanged;
            if (value is string str)
            {
                // The plus check comes first, so "+1.2%" and any string with both signs give rise,
                // "-0.5" gives fall, and "0.00" stays unchanged.
                if (str.Contains("+"))//红
                {
                    brushKey = BrushKeys.DataRise;
                }
                else if (str.Contains("-"))//绿
                {
                    brushKey = BrushKeys.DataFall;
                }
            }
            else if (value is double num)
            {
                // Only a boxed double reaches this branch; int or decimal values, and NaN, which
                // fails both comparisons, keep the unchanged brush.
                if (num > 0)
                {
                    brushKey = BrushKeys.DataRise;
                }
                else if (num < 0)
                {
                    brushKey = BrushKeys.DataFall;
                }
            }

            return PrivotecTheme.Brushes[brushKey];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
