/*
 * Maps a window's WindowState to the resource key of the maximize or restore button drawing. This
 * lets one caption button show the matching icon.
 */
using Avalonia.Controls;
using Avalonia.Data.Converters;
using System.Globalization;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    public class WindowStateIconGeometryKeyConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            string strValue = "DrawingGroup.MaxBtn";
            if(value is WindowState)
            {
                WindowState state = (WindowState)value;
                // The check relies on enum order, so FullScreen, which sorts after Maximized, also
                // gets the restore icon. Any non-WindowState input keeps the maximize key.
                if (state >= WindowState.Maximized) strValue = "DrawingGroup.RestoreBtn";
            }
            return strValue;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
