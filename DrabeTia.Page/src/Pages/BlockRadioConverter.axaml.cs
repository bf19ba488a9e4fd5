/*
 * Returns true only when the first two bound values are BlockStockItem instances with equal Id,
 * marking the selected block.
 */
using Avalonia.Data.Converters;
using Privotec.Core;
using DrabeTia.Glue;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DrabeTia.Page.Pages
{
    public class BlockRadioConverter : IMultiValueConverter
    {
        public object Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            // A null or another type in either slot yields false.
            if (values[0] is BlockStockItem item00 && values[1] is BlockStockItem item01 && item00.Id == item01.Id)
            {
                return true;
            }
            return false;
        }
    }
}
