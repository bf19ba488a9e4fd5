/*
 * Checks a radio button when the bound business type equals the button's parameter. For example,
 * with value A and parameter A the result is true; for a different value, or for non-YWLBTypes
 * input, it is false.
 */
using Avalonia.Data;
using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace DrabeTia.B2BApp.B2BBase;

/// <summary>
/// 单选框转换器
/// </summary>
class YwlbTypesCheckedConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        bool isCurValueAndSelValue = false;
        if (value is YWLBTypes)
        {
            YWLBTypes selValue = (YWLBTypes)value;
            if (parameter is YWLBTypes)
            {
                YWLBTypes curValue = (YWLBTypes)parameter;
                if (selValue == curValue)
                {
                    isCurValueAndSelValue = true;
                }
            }
        }

        return isCurValueAndSelValue;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Only a button that becomes checked writes its parameter back. Returning DoNothing when a
        // button is unchecked keeps that button from overwriting the selection its sibling just
        // made.
        if (value is bool && (bool)value)
        {
            return parameter;
        }

        return BindingOperations.DoNothing;
    }
}
