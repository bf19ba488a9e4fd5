/*
 * Provides two binding converters. The first negates a bool in both directions and falls back to
 * the settable Default when the bound value is not a bool. The second maps any non-null value to
 * true and null to false, and only converts in one direction.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
  
    /// <summary>
    /// 布尔值取反Conver
    /// 当Coverter的源为非bool类型时，返回Default值
    /// 示例：<c>Converter={StaticResource toVBool}</c>. 
    /// </summary>
    public class InverseBooleanValueConverter : IValueConverter
    {
        /// <summary>目标类型时默认返回值</summary>
        public bool Default { get; set; }

        /// <summary>实现源类型bool==目标返回类型bool</summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Input that is not a bool, including null, yields Default instead of throwing; for
            // example, a null source with Default set to false gives false.
            return value is bool ? !(bool) value : Default;
        }

        /// <summary>实现源类型bool==目标返回类型bool</summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-bool target value gives !Default, which mirrors the fallback used by Convert.
            return value is bool ? !(bool) value : !Default;
        }
    }


    /// <summary>
    /// 判断null转换
    /// </summary>
    public class NullToHiddenConver : IValueConverter
    {
        /// <summary>
        /// source to Target
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns a bool, not a visibility value, so an empty string or zero still gives true.
            return value != null;
        }

        /// <summary>
        /// target to source
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back is not supported here; every input returns null.
            return null;
        }
    }
}
