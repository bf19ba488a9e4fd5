/*
 * Turns unusual-trading alert ids into display details for the alert panel. GetBrush picks a theme
 * colour by id, and GetSecurityNameBrush lets watchlist membership override that colour.
 * GetStringNumber formats an alert's figures by id, and ChangeAmoutOrHand chooses between the lot
 * figure and the amount figure. GetFirstIndex clamps a scroll start so a full page stays visible.
 * The id switches and the static label table are separate lists, so an id added to one gets no
 * colour or unit from the others.
 */
namespace DrabeTia.Page.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Reactive.Linq;
    using System.Linq;
    using Privotec.Core;
    using Privotec.Sdk;
    using DynamicData;
    using DrabeTia.UI;
    using DrabeTia.Widgets;
    using DrabeTia.Page.Controller;
    using Avalonia.Threading;
    using Avalonia.Data;
    using DrabeTia.Util;
    using DrabeTia.Glue;

    public partial class WatchAssistViewModel : ViewModelBase
    {
        /// <summary>
        /// Picks a theme brush by alert id: rise and fall ids share one brush per group, one id
        /// gets orange, and unlisted ids fall through to the plain security-name brush.
        /// </summary>
        private Avalonia.Media.Brush GetBrush(int unusualId)
        {
            switch (unusualId)
            {
                // This id alone takes the orange brush and belongs to neither the rise nor the
                // fall group.
                case 1074269395:
                    return PrivotecTheme.Brushes[BrushKeys.Orange9] as Avalonia.Media.Brush;

                // 红色
                case 133794:
                case 133796:
                case 133990:
                case 133994:
                case 133998:
                case 133999:
                case 592572:
                case 592573:
                case 1074137996:
                case 1074269393:
                case 1074269396:
                case 1074269398:
                case 1074269400:
                case 1074269403:
                case 1074269404:
                case 1074269408:
                case 1074269411:
                case 1074269412:
                case 1074269423:
                case 1074269424:
                case 1074269425:
                case 1074269426:
                case 1074269427:
                case 1074269433:
                case 1074269435:
                    // Every case label stacked above shares this rise brush.
                    return PrivotecTheme.Brushes[BrushKeys.DataRise] as Avalonia.Media.Brush;

                // 绿色              
                case 133795:
                case 133797:
                case 133991:
                case 133995:
                case 133996:
                case 133997:
                case 592574:
                case 592575:
                case 1074137997:
                case 1074269394:
                case 1074269397:
                case 1074269399:
                case 1074269401:
                case 1074269402:
                case 1074269405:
                case 1074269409:
                case 1074269410:
                case 1074269422:
                case 1074269428:
                case 1074269429:
                case 1074269430:
                case 1074269431:
                case 1074269432:
                case 1074269434:
                case 1074269436:
                    return PrivotecTheme.Brushes[BrushKeys.DataFall] as Avalonia.Media.Brush;
            }
            // Ids not listed in any case end up here.
            return PrivotecTheme.Brushes[BrushKeys.SecurityName] as Avalonia.Media.Brush;
        }

        /// <summary>
        /// Returns the watchlist highlight brush when MainController's SelfStock contains the
        /// security, otherwise passes back the brush the caller supplied.
        /// </summary>
        private Avalonia.Media.Brush GetSecurityNameBrush(Security security, Avalonia.Media.Brush valueBrush)
        {
            if (MainController.Instance.SelfStock.Contains(security))
            {
                return PrivotecTheme.Brushes[BrushKeys.SelfSecurityName] as Avalonia.Media.Brush;
            }
            return valueBrush;
        }
        /// <summary>
        /// Builds an alert's figure text, and the meaning of number and price depends on the id
        /// group, so one parameter can be a lot count in one group and an amount in another.
        /// </summary>
        private string GetStringNumber(int unusualId, double number, double price)
        {
            string v = "手";
            string w = "万";
            switch (unusualId)
            {
                case 133794:
                case 133795:
                case 133796:
                case 133797:
                case 133990:
                case 133991:
                case 133994:
                case 133995:
                case 133996:
                case 133997:
                case 133998:
                case 592572:
                case 592573:
                case 592574:
                case 592575:
                case 1074269398:
                case 1074269399:
                    // Here number is already in lots and is only rounded, while price is the
                    // amount and is shown in 万 from 10000 up. Math.Round rounds halves to even, so
                    // 25000 gives 2.5, which rounds to 2 and shows as 2万. A price of 9999.6 stays
                    // below the threshold and prints as 10000.
                    string num1 = Math.Round(number) + v;
                    string num2 = price >= 10000 ? Math.Round(price / 10000) + w : Math.Round(price).ToString();
                    // When ChangeAmoutOrHand is true the lot figure is returned, otherwise the
                    // amount figure.
                    return ChangeAmoutOrHand ? num1 : num2;
                case 133999:
                    // Number is divided by 100 before the lot unit is added, so 35000 becomes
                    // 350手.
                    string num1_2 = Math.Round(number / 100) + v;
                    string num2_2 = price >= 10000 ? Math.Round(price / 10000) + w : Math.Round(price).ToString();
                    return ChangeAmoutOrHand ? num1_2 : num2_2;
                case 1074269410:
                case 1074269411:
                case 1074269412:
                case 1074269422:
                    // The roles swap here: price divided by 100 is the lot figure and number is
                    // the amount. A price of 120000 shows as 1200手, and a number of 56000 shows as
                    // 6万.
                    string num3 = Math.Round(price / 100) + v;
                    string num4 = number >= 10000 ? Math.Round(number / 10000) + w : Math.Round(number).ToString();
                    return ChangeAmoutOrHand ? num3 : num4;
                case 1074269396:
                case 1074269397:
                case 1074269404:
                case 1074269405:
                case 1074269423:
                case 1074269424:
                case 1074269425:
                case 1074269426:
                case 1074269427:
                case 1074269428:
                case 1074269429:
                case 1074269430:
                case 1074269431:
                case 1074269432:
                case 1074269435:
                case 1074269436:
                    // Percent ids ignore price and ChangeAmoutOrHand, so 1.5 shows as 1.50%.
                    return number.ToString("F2") + "%";
                case 1074269393:
                case 1074269394:
                case 1074269395:
                    // Multiples use two decimals with 倍, so 2 shows as 2.00倍.
                    return number.ToString("F2") + "倍";
                case 1074137996:
                case 1074137997:
                    // Only price is used here, printed without rounding.
                    return price.ToString() + "只";
                case 1074269433:
                case 1074269434:
                    // Scales to hundred-millions with one decimal, so 250000000 shows as 2.5亿.
                    return (number / 100000000).ToString("F1") + "亿";
            }
            // Any other id shows number to two decimals with no unit, and price is not used.
            return number.ToString("F2");
        }
        /// <summary>
        /// 获取列表第一条数据索引
        /// </summary>
        /// <param name="value">起始位置</param>
        /// <param name="listCount">全部数据量</param>
        /// <param name="displayCount">可显示量</param>
        /// <returns></returns>
        private int GetFirstIndex(int value, int listCount, int displayCount)
        {
            // Caps the start so the last page stays full: with 50 rows, 20 visible and a start of
            // 40, the result is min(40, 30) = 30.
            int cappedStart = Math.Min(value, listCount - displayCount);
            // Floors the result at zero for negative starts and short lists: 5 rows with 20
            // visible gives min(value, -15), which becomes 0.
            return Math.Max(0, cappedStart);
        }

        //unsualId对应的描述
        static Dictionary<int, string> _dictIdName = new Dictionary<int, string>()
        {
            { 1074269400, "封涨停板" },
            { 1074269401, "打开涨停板" },
            { 1074269402, "封跌停板" },
            { 1074269403, "打开跌停板" },
            { 1074269398, "大笔买入" },
            { 1074269399, "大笔卖出" },
            { 1074269404, "急速拉升" },
            { 1074269423, "急速拉升" },
            { 1074269424, "急速拉升" },
            { 1074269425, "急速拉升" },
            { 1074269426, "急速拉升" },
            { 1074269427, "急速拉升" },
            { 1074269405, "猛烈打压" },
            { 1074269428, "猛烈打压" },
            { 1074269429, "猛烈打压" },
            { 1074269430, "猛烈打压" },
            { 1074269431, "猛烈打压" },
            { 1074269432, "猛烈打压" },
            { 592572, "特大主动买" },
            { 592573, "特大被动买" },
            { 592574, "特大主动卖" },
            { 592575, "特大被动卖" },
            { 133990, "特大挂买" },
            { 133991, "特大挂卖" },
            { 133794, "拖拉机挂买" },
            { 133795, "拖拉机挂卖" },
            { 133796, "远价位垫单" },
            { 133797, "远价位压单" },
            { 1074269396, "单笔冲涨" },
            { 1074269397, "单笔冲跌" },
            { 1074269393, "区间放量涨" },
            { 1074269394, "区间放量跌" },
            { 1074269395, "区间放量平" },
            { 1074269410, "涨停大减" },
            { 1074269411, "跌停大减" },
            { 1074269408, "逼近涨停" },
            { 1074269409, "逼近跌停" },
            { 133994, "涨停价挂买" },
            { 133995, "涨停价挂卖" },
            { 1074269412, "强势封涨停" },
            { 1074269422, "强势封跌停" },
            { 133996, "撤特大买" },
            { 133998, "撤特大卖" },
            { 133997, "撤涨停买" },
            { 133999, "撤涨停卖" },
            { 1074137996, "有个股涨停" },
            { 1074137997, "有个股跌停" },//个股异动
            { 1074269435, "急速上涨" },
            { 1074269436, "猛烈下跌" },
            { 1074269433, "主力急入" },
            { 1074269434, "主力急出" },
        };
    }
}
