/*
 * Two Avalonia binding converters over BlockStockItem values. The multi-value one compares two
 * items by Id for a radio-style selection. The single-value one reports whether an item's Block is
 * not the favourites block.
 */
using System;
using System.Collections.Generic;
using Avalonia.Data.Converters;
using DrabeTia.Glue;
using Privotec.Core;
using System.Collections;
using System.Globalization;

namespace DrabeTia.Page.Pages
{
    public class BlockRadioConverter : IMultiValueConverter
    {
        //把2个值转成布尔值
        public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns false when either value is not a BlockStockItem, such as an unset binding,
            // so the binding gets no exception. Only equal Ids mark the item selected.
            return values[0] is BlockStockItem b1 && values[1] is BlockStockItem b2 && b1.Id == b2.Id;
        }
    }

    public class NotFavoritesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not a BlockStockItem makes this cast throw.
            return ((BlockStockItem)value).Block != Blocks.my_favourite;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
