/*
 * Combines a flag and a row item into one bool, true only when the flag is set and the item's
 * block is not my_favourite.
 */
using Avalonia.Data.Converters;
using System;
using System.Collections.Generic;



using Privotec.Core;
using Avalonia.Media;
using DynamicData.Binding;
using System.Collections;
using Avalonia.Media.Imaging;
using Avalonia.Controls;
using DrabeTia.Glue;

namespace DrabeTia.Widgets
{
    public class NotSelfStockConverter: IMultiValueConverter
    {
        public object Convert(IList<object> values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
        
            // A first value that is null or not a bool counts as false.
            var IsLeave = values[0] is bool flag && flag;
            if (IsLeave)
            {
                // A null item gives a null block, which differs from my_favourite, so a set flag
                // with no item yields true.
                var block = (values[1] as BlockStockItem)?.Block;
                if (block != Blocks.my_favourite)
                    return true;
            }
            return false;
        }
    }
}
