/*
 * Picks a theme brush for a table cell's text from the ValueColor mode of a BaseStyleItemData
 * item. The Pre and PreZero modes compare the item's numeric value with its StandardValue or with
 * zero, and the other modes map straight to a fixed brush key. Any other input, or a mode not
 * handled in the switch, falls back to the C1 key. The chosen key name is then looked up in
 * Theme.Brushes. ConvertBack always returns null.
 */
using System;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Privotec.Core;
using Privotec.UIFramework.Core;
using DrabeTia.Glue;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    /// <summary>
    /// 格式化表格文本前景色
    /// </summary>
    public class ValueForegroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // C1 stays the key for values that are not BaseStyleItemData and for modes with no
            // case below.
            string theme = BrushKeys.C1;
            if (value is BaseStyleItemData)
            {
                var entity = value as BaseStyleItemData;
                switch (entity.ValueColor)
                {
                    // Custom and Close give the rise and fall brushes without looking at the value
                    // itself.
                    case ValueColor.Custom:
                        {
                            theme = BrushKeys.DataRise;
                        }
                        break;
                    case ValueColor.Close:
                        {
                            theme = BrushKeys.DataFall;
                        }
                        break;
                    case ValueColor.Default:
                        {
                            theme = BrushKeys.C2;
                        }
                        break;
                    case ValueColor.Normal:
                        {
                            theme = BrushKeys.DataFieldValue;
                        }
                        break;
                    case ValueColor.Self:
                        {

                            theme = BrushKeys.SelfSecurityName;
                        }
                        break;
                    case ValueColor.Pre:
                        {
                            // Compares only when Value and StandardValue are both boxed doubles;
                            // otherwise the C1 default stays. For example, Value 10.5 against
                            // StandardValue 10.0 gives DataRise, and 9.0 against 10.0 gives
                            // DataFall.
                            if (entity.Value is double && entity.StandardValue is Double)
                            {
                                var v = (double)entity.Value;
                                if (v == (Double)entity.StandardValue)
                                {
                                    theme = BrushKeys.DataUnchanged;
                                }
                                else if (v > (Double)entity.StandardValue)
                                {
                                    theme = BrushKeys.DataRise;
                                }
                                else
                                {
                                    theme = BrushKeys.DataFall;
                                }
                            }
                        }
                        break;
                    case ValueColor.PreZero:
                        {
                            // A Value that is not a double keeps the C1 default, because this
                            // break leaves the switch. Otherwise the sign of the value decides the
                            // key: -0.3 gives DataFall and 0 gives DataUnchanged.
                            if (entity.Value is not double v)
                            {
                                break;
                            }
                            if (v == 0)
                            {
                                theme = BrushKeys.DataUnchanged;
                            }
                            else if (v > 0)
                            {
                                theme = BrushKeys.DataRise;
                            }
                            else
                            {
                                theme = BrushKeys.DataFall;
                            }
                        }
                        break;
                }
            }
            // The branches above only choose a key name; the brush returned here is the one
            // Theme.Brushes holds for that key.
            return Theme.Brushes[theme];
        }
        /// <summary>
        /// Nothing is converted back from a brush: null is returned for every input.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
