/*
 * Shows a timestamp compactly: today's times as HH:mm and other days as MM-dd. "Today" is the date
 * of DataCenter.Current.ServerTimeV2, not the local clock. Values that aren't a DateTime show
 * "--".
 */
using Avalonia.Data.Converters;
using Avalonia.Media;
using Privotec.Core;
using System;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    public class DateTimeTextConver : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var result = "--";
            // A null parameter means false, and a true parameter forces MM-dd for every date. A
            // string other than "True" or "False" makes Convert.ToBoolean throw FormatException.
            bool isTodayToHourMintues = parameter != null && System.Convert.ToBoolean(parameter);

            switch (value)
            {
                case DateTime dateTime:

                    if (isTodayToHourMintues)
                    {
                        result = dateTime.ToString("MM-dd");
                        break;
                    }
                    var valueTemp = dateTime;
                    if (valueTemp.Date.CompareTo(DataCenter.Current.ServerTimeV2.Date) == 0)
                    {
                        result = valueTemp.ToString("HH:mm");
                    }
                    else
                    {
                        result = valueTemp.ToString("MM-dd");
                    }
                    break;
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
