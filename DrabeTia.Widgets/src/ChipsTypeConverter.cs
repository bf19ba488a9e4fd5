/*
 * Turns a bound chip type into a boolean that is true only when both the value and the converter
 * parameter are ChipsType and are equal, so a binding can test a chip for one type.
 */
using Avalonia.Data.Converters;
using DrabeTia.Glue;
using System;
using System.Globalization;

namespace DrabeTia.Widgets;

internal class ChipsTypeConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is ChipsType valueType && parameter is ChipsType parameterType)
        {
            return valueType == parameterType;
        }
        return false;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return ChipsType.Normal;
    }
}
