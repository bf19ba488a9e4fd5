/*
 * Maps a data row's tag to the geometry resource of that key, drawn beside the row's value; no tag,
 * or a key with no geometry, draws nothing.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    public class TagGeometryConver : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object geometry = null;
            if (value is string key)
                global::Avalonia.Application.Current?.TryGetResource(key, null, out geometry);
            return geometry as Geometry;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
