/*
 * Value converters that turn quote fields into display values: a highlight brush for a limit-up
 * label, a rise, fall or unchanged arrow image, a scaled bid or ask volume string, and a signed
 * percentage. Each reads value, and the arrow converter also reads parameter as a mode; targetType
 * and culture are ignored. ConvertBack always returns default, so all of them work one way only.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Privotec.Core;
using DrabeTia.Glue;

namespace DrabeTia.UI.Avalonia.PrivotecConvers;
/// <summary>
/// 粗略的涨停板转换色
/// </summary>
public class AnalyzeBackgroundConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Only the exact text 涨停板 gets the theme's F2 brush; any other string gives a transparent
        // background.
        var limit = (string)value;
        if (limit.Equals("涨停板"))
        {
            return PrivotecTheme.Brushes[BrushKeys.F2];
        }
        return Brushes.Transparent;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => default;
}

/// <summary>
/// 闪电画法绘图转换器
/// </summary>
public class ArrowMarkConver : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        var key = string.Empty;
        // parameter chooses the mode: Rise compares a price with zero, and Volclass maps a
        // trade-class code. Any other parameter leaves key empty.
        switch (parameter)
        {
            case "Rise":
                {
                    // Rounding first keeps the arrow in line with the digits shown. For example,
                    // PriceValue -0.004 with DecimalDigit 2 rounds to zero, so neither rise nor
                    // fall is chosen.
                    var curPrice = Math.Round(((Price)value).PriceValue, ((Price)value).DecimalDigit);//实时价前后比较基于当前显示价格
                    if (curPrice < 0)
                        key = "DrawingGroup.VolumeMarkFall";
                    else if (curPrice > 0)
                        key = "DrawingGroup.VolumeMarkRise";
                }
                break;
            case "Volclass":
                // value must be a boxed double in this mode; codes not listed leave key empty.
                var val = (double)value;
                if (val == 1 || val == 17)  //1主动卖,17集合竞价有效卖单
                    key = "DrawingGroup.VolumeMarkFall";
                else if (val == 5 || val == 16 || val == 21)//5主动买,16集合竞价有效买单 //数据客户端与数据托管判断的条件不一致，要加21：股转市场委托撤销买单
                    key = "DrawingGroup.VolumeMarkRise";
                else if (val == 0)
                    key = "DrawingGroup.VolumeMarkUnchanged";
                break;
        }

        // The as cast gives null when the found resource is not a DrawingImage.
        return global::Avalonia.Application.Current.FindResource(key) as DrawingImage;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => default;
}

/// <summary>
/// 买卖盘数量转换器
/// </summary>
public class BidAskAmountConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // The result stays -- when value is null, the amount is NaN or negative, or the security
        // is missing.
        var result = "--";

        if (value != null) //修复数据未加载时，界面显示
        {
            var num = ((QuoteAskBidData)value).Amount;
            var security = ((QuoteAskBidData)value).Security;

            double val = System.Convert.ToDouble(num);
            if (!double.IsNaN(val) && val >= 0d && security != null)
            {
                var marketType = security.Market;
                // Hong Kong markets use K and M: 12,345 shows 12.3K and 2,560,000 shows 2.6M. The
                // unit is chosen before rounding, so 999,960 shows 1000.0K.
                if (marketType.IsOneOfHongkong())
                {
                    if (val == 0)
                    {
                        result = "0";
                    }
                    else if (val < 1000000)
                    {
                        result = Math.Round(val / 1000, 1).ToString("F1") + "K";
                    }
                    else
                    {
                        result = Math.Round(val / 1000000, 1).ToString("F1") + "M";
                    }
                }
                else
                {
                    // Other markets use 万 for ten thousand and 亿 for a hundred million: 56,789
                    // shows 5.7万 and 123,456,789 shows 1.2亿.
                    if (val == 0)
                        result = "0";
                    else if (val < 100000000)
                        result = Math.Round(val / 10000, 1).ToString("F1") + "万";
                    else
                        result = Math.Round(val / 100000000, 1).ToString("F1") + "亿";
                }
            }
            else
            {
                result = "--";
            }
        }

        return result;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => default;
}
/// <summary>
/// 8个数据值显示转换
/// </summary>
public class CloseTextConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        string result = "";
        string CloseValue = (string)value;
        // Null or empty input gives an empty string.
        if (!string.IsNullOrEmpty(CloseValue))
        {
            // The limit-up label and -- placeholders pass through unchanged. Testing for -- before
            // - keeps placeholders from getting a percent sign.
            if (CloseValue.Equals("涨停板") || CloseValue.Contains("--"))
            {
                result = CloseValue;
            }
            else if (CloseValue.Contains("-"))
            {
                // A value with a minus sign keeps it and only gains the percent sign, so -0.5
                // becomes -0.5%.
                result = CloseValue + "%";
            }
            else
            {
                // Anything without a minus is treated as non-negative: 1.23 becomes +1.23% and
                // 0.00 becomes +0.00%.
                result = "+" + CloseValue + "%";
            }
        }
        return result;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => default;
}
