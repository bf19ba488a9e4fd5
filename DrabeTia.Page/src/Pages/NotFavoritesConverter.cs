/*
 * Maps a block item to false when its Block is my_favourite and to true otherwise; ConvertBack
 * always throws, so the converter supports only one-way bindings.
 */
using Avalonia.Data;
using Avalonia.Data.Converters;
using Privotec.Core;
using DrabeTia.Glue;
using System;
using System.Globalization;

namespace DrabeTia.Page.Pages
{
    public class NotFavoritesConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Assumes a non-null BlockStockItem; both the cast and the dereference depend on it.
            var item = (BlockStockItem?)value;
            if (item!.Block == Blocks.my_favourite)
            {
                return false;
            }
            return true;
        }
        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
