/*
 * Maps a window state to the resource key of the title-bar button drawing. Maximized, and any
 * state after it in the enum, gets the restore drawing. Every other state, and any input that is
 * not a WindowState, gets the maximise drawing.
 */
using System;
using System.Globalization;
using Avalonia.Controls;
using Avalonia.Data.Converters;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    public class WindowStateIconGeometryKeyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string str = "DrawingGroup.MaxBtn";
            if (value is WindowState ws)
            {
                // The check relies on enum order, so FullScreen, which follows Maximized, also
                // shows the restore drawing.
                if (ws >= WindowState.Maximized)
                    str = "DrawingGroup.RestoreBtn";
            }
            return str;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
